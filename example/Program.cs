// The host's part, as a Unity scene would do it: builds a clock of four seven-segment displays and
// a colon, plays both scripts through the engine stand-in and prints what they show.
using System;
using Lordadex.Unity;
using UnityEngine;

public static class Rig {
	/// <summary>Blank placeholder textures named "0".."9", one for each digit.</summary>
	public static readonly Texture2D[] Digits = new Texture2D[10];

	static Rig() {
		for (int i = 0; i < 10; i++) Digits[i] = new Texture2D { name = i.ToString() };
	}

	public static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>Adds a "display": a Renderer with the background, digit and dot materials.</summary>
	public static Material[] Display(GameObject parent) {
		Material[] materials = { new Material(), new Material(), new Material() };
		Child(parent, "display").AddComponent<Renderer>().materials = materials;
		return materials;
	}

	/// <summary>A SevenSegmentDriver over children "dev0".."dev3", each holding a display.</summary>
	public static SevenSegmentDriver Clock() {
		GameObject clock = new GameObject("clock");
		for (int i = 0; i < 4; i++) Display(Child(clock, "dev" + i));
		SevenSegmentDriver driver = clock.AddComponent<SevenSegmentDriver>();
		driver.Segments = Digits;
		return driver;
	}

	public static SegmentColonDriver Colon() {
		GameObject colon = new GameObject("colon");
		Display(colon);
		return colon.AddComponent<SegmentColonDriver>();
	}

	public static bool Lit(Material material) {
		return material.shader == Shader.Find("AlphaSelfIllum");
	}

	/// <summary>The digits left to right: a space where no texture shows, '.' after a lit dot.</summary>
	public static string Shown(SevenSegmentDriver clock) {
		string shown = string.Empty;
		foreach (Renderer r in clock.GetComponentsInChildren<Renderer>()) {
			Material[] m = r.materials;
			shown = (m[1].mainTexture == null ? " " : m[1].mainTexture.name) + (Lit(m[2]) ? "." : "") + shown;
		}
		return shown;
	}

	public static void Main(string[] args) {
		SevenSegmentDriver clock = Clock();
		clock.Input = args.Length > 0 ? args[0] : string.Empty;
		SegmentColonDriver colon = Colon();
		colon.IsEnabled = true;
		Material dot = colon.GetComponentsInChildren<Renderer>()[0].materials[1];

		PlayLoop loop = new PlayLoop();
		loop.Start(clock, colon);
		for (int i = 0; i <= 4; i++) {
			if (i > 0) loop.Run(0.5);
			Console.WriteLine(loop.Time.ToString("0.0") + "s " + Shown(clock) + (Lit(dot) ? ":" : ""));
		}
	}
}
