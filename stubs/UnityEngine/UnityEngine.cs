// A plain stand-in of the Unity engine, not the engine: only the members that the project's two
// scripts and its example call, so that they build and run outside Unity. PlayLoop is no Unity
// class; it does the engine's part of starting behaviours and playing their coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }
	}

	public class GameObject : Object {
		public readonly Transform transform;
		private readonly List<Component> _components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			_components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in _components) if (c is T found) return found;
			return null;
		}

		/// <summary>This object's components of type T and those of all below it, depth first.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found) where T : Component {
			foreach (Component c in _components) if (c is T t) found.Add(t);
			foreach (Transform child in transform.children) child.gameObject.Collect(found);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		private Transform _parent;

		public Transform parent {
			get { return _parent; }
			set {
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
			}
		}
	}

	public class Renderer : Component {
		public Material[] materials;
	}

	public class Material {
		public Color32 color;
		public Texture mainTexture;
		public Shader shader;
	}

	public class Texture : Object { }

	/// <summary>A blank placeholder texture that has only its name.</summary>
	public class Texture2D : Texture { }

	public class Shader : Object {
		private static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

		public static Shader Find(string name) {
			if (!_found.ContainsKey(name)) _found[name] = new Shader { name = name };
			return _found[name];
		}
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) {
			this.r = r; this.g = g; this.b = b; this.a = a;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class MonoBehaviour : Component {
		/// <summary>Play time as last set by the loop.</summary>
		internal double time;
		/// <summary>Each running coroutine and the play time it is due to resume.</summary>
		private readonly Dictionary<IEnumerator, double> _due = new Dictionary<IEnumerator, double>();
		/// <summary>The running coroutines started by method name, the only ones StopCoroutine(string) stops.</summary>
		private readonly HashSet<IEnumerator> _byName = new HashSet<IEnumerator>();

		public void StartCoroutine(IEnumerator routine) { Resume(routine); }

		/// <summary>Starts the iterator method of that name, as the engine does, by reflection.</summary>
		public void StartCoroutine(string methodName) {
			IEnumerator routine = (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
			_byName.Add(routine);
			Resume(routine);
		}

		/// <summary>Stops the running coroutines started by that method name; those started from an IEnumerator go on.</summary>
		public void StopCoroutine(string methodName) {
			foreach (IEnumerator r in new List<IEnumerator>(_byName)) {
				if (r.GetType().Name.StartsWith("<" + methodName + ">")) { _due.Remove(r); _byName.Remove(r); }
			}
		}

		private void Resume(IEnumerator routine) {
			_due.Remove(routine);
			if (routine.MoveNext()) {
				// Any other yielded value waits for the next frame.
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				_due[routine] = time + (wait == null ? 0 : wait.seconds);
			} else _byName.Remove(routine);
		}

		internal void Tick(double now) {
			time = now;
			foreach (KeyValuePair<IEnumerator, double> r in new List<KeyValuePair<IEnumerator, double>>(_due)) {
				// The margin keeps float waits from missing the frame they fall on.
				if (_due.ContainsKey(r.Key) && r.Value < now + 1e-4) Resume(r.Key);
			}
		}
	}

	/// <summary>Stand-in only: starts behaviours and plays them frame by frame, 100 frames a second.</summary>
	public class PlayLoop {
		private const double FrameTime = 0.01;
		private readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private int _frames;

		public double Time { get { return _frames * FrameTime; } }

		/// <summary>Calls each behaviour's own Start once, as the engine does, and plays it from then on.</summary>
		public void Start(params MonoBehaviour[] behaviours) {
			foreach (MonoBehaviour b in behaviours) {
				b.time = Time;
				_behaviours.Add(b);
				MethodInfo start = b.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (start != null) start.Invoke(b, null);
			}
		}

		/// <summary>Advances play time by the given seconds, a frame at a time.</summary>
		public void Run(double seconds) {
			for (int end = _frames + (int)Math.Round(seconds / FrameTime); _frames < end; ) {
				_frames++;
				foreach (MonoBehaviour b in _behaviours) b.Tick(Time);
			}
		}
	}
}
