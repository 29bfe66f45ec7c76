using UnityEngine;
using System.Collections;
using System;

namespace Lordadex.Unity {

	public class SevenSegmentDriver : MonoBehaviour {
		//
		//BEGIN Public API
		//
		
		public string id = string.Empty;
		public int serial = 0;
		public Texture2D[] Segments;
		
		public float UpdateRate = 1; //Note: anything above 1, and tighter code would need to be written (or a core change)
		
		public bool TestMode = false;
		public bool AlwaysUpdate = false;
		
		public event EventHandler OnUpdate;
		
		//backing variables
		public Color32 BackColor = new Color32(0,0,0,255);
		public Color32 DigitColor = new Color32(0,0,0,0);
		
		public string Input = string.Empty;
		private string _data = string.Empty;
		
		public bool ReverseString = false;
		//
		//END Public API
		//
		
		//
		//BEGIN private components
		//
		
		private GameObject[] _displays;
		private System.Collections.Generic.List<int> _decIndex;
		private Color32 _dotColor = new Color32(0,0,0,0);
		/// <summary>
		/// Built once from this driver's Segments, keyed on each texture name's first character.
		/// </summary>
		private System.Collections.Generic.Dictionary<char, int> _texdict;
		private int _testCounter = 0;

		private bool _isInit = false;

		//
		//END private components
		//
		
		private int FindChar(char c) {


			if (!_isInit) {
				_texdict = new System.Collections.Generic.Dictionary<char, int>();
				
				for (int i = 0; i < Segments.Length; i++) {
                                // Duplicate first characters make Add throw; an empty name throws
                                // on index 0.
                                _texdict.Add(Segments[i].name[0],i);
				}
				_isInit = true;
			}
			if (_texdict.ContainsKey(c)) {
				return _texdict[c];
			}
			return -1; //not found
		}

		public string Data {
			get {
				return _data; // - this will fail for a reversed string
			}
			set {
				if (value == null) return;
				
				Input = value;
				
				//reverse string first, if needed
				_data = value;
				if (ReverseString) {
					char[] z = _data.ToCharArray();
					Array.Reverse(z);
					_data = new string(z);
				}
				
				// Counts dots, e.g. "12.3." splits into three parts, giving 2.
				int DecCount = _data.Split('.').Length - 1;
				// Before Start has found the displays, only Input and the reversed text are
				// stored.
				if (_displays == null) return;
				
				// Dots take no digit, so the allowed length is digits plus dots; with 4 digits and
				// 2 dots, 6.
				int i = _displays.Length + DecCount;
				// A dot cut off by the clip frees no digit, so clip until the kept digits fit.
				while (i < _data.Length && _data.Substring(0, i).Replace(".", "").Length > _displays.Length) i--;
				//clip the string if it is too long
				if (i < _data.Length) {
					_data = _data.Substring(0, i);
				}
				
				// '!' stands for a blank and must not match a segment texture.
				_data = _data.PadLeft(i, '!'); //pad the string by ! = blank character
				
				//convert data to array
				// - iterate through string, and flag decimals (dec flag of index, in array)
				_decIndex = new System.Collections.Generic.List<int>();
				// Records the digit index before each dot, with dots already passed subtracted;
				// "1.2.3" gives 0 and 1, then reversed so indices match the right-to-left
				// rendering.
				for (int x = 0, y=0; x < _data.Length-1; x++) {
					if (_data[x] != '.' && _data[x+1] == '.') {
						_decIndex.Add(x - y++);
					}
				}
				_decIndex.Reverse();
				
				//convert data to array
				// - remove decimals from array
				_data = _data.Replace(".", ""); //yes, global string replace
				SetDisplayColors();
				
				// With a handler attached the setter does not render; the running loop picks up
				// the new data.
				if (OnUpdate == null) {
					//only do this if no update delegate function exists
					if (AlwaysUpdate) StopCoroutine("RenderDisplay");
					StartCoroutine("RenderDisplay");
				}
				
			}
		}
		
		// Use this for initialization
		void Start () {
			//initialize the display object tree
			System.Collections.Generic.List<GameObject> go = new System.Collections.Generic.List<GameObject>();
			foreach (Transform t in gameObject.GetComponentsInChildren<Transform>()) {
				// Only displays under children whose name contains "dev" are driven, in hierarchy
				// order.
				if (t.name.IndexOf("dev") != -1) {
					foreach(Transform t2 in t.GetComponentsInChildren<Transform>()) {
						if (t2.name == "display") {
							go.Add(t2.gameObject);
						}
					}
				} 
			}
			//convert the list into an array
			_displays = go.ToArray();
			
			// Re-applies Input now that displays exist, since an earlier setter call stopped
			// before rendering.
			Data = Input;
			
			if (TestMode) {
				AlwaysUpdate = true;
				OnUpdate = TestUpdate;
			}
		}
		
		void SetDisplayColors() {
			Color32 o = BackColor;
			o.a = 255;
			BackColor = o;
			
			o = DigitColor;
			o.a = 0;
			DigitColor = o;
			
			_dotColor = o;
			
			for (int i = 0; i < _displays.Length; i++) {
				_displays[i].GetComponent<Renderer>().materials[0].color = BackColor; //set the background color
				_displays[i].GetComponent<Renderer>().materials[1].color = DigitColor; //set the digit color
				_displays[i].GetComponent<Renderer>().materials[2].color = _dotColor; //set the digit (dot) color
			}
		}
		
		private void TestUpdate(object sender, EventArgs e) {
			SevenSegmentDriver driver = sender as SevenSegmentDriver;
			driver.UpdateRate = 0.1f;
			driver.Data = (_testCounter++).ToString().PadLeft(_displays.Length, '0');
		}
		
		private IEnumerator RenderDisplay() {
			do {
				if (OnUpdate != null) OnUpdate(this, new EventArgs());
				
				// Walks the text from its last character, filling display 0 first; characters
				// beyond the display count are skipped.
				for (int i = _data.Length-1, j=0; i > -1; i--) {
					if (j < _displays.Length) {
						int c = FindChar(Data[i]);
						// Characters without a texture, including the '!' padding, blank the
						// display's digit.
						_displays[j].GetComponent<Renderer>().materials[1].mainTexture = (c > -1) ? Segments[c] : null;
						string sh = (_decIndex.Contains(j) ? "AlphaSelfIllum" : "Transparent/Diffuse");
						_displays[_displays.Length - 1 - j].GetComponent<Renderer>().materials[2].shader = Shader.Find(sh);
						j++;
					} else {
						//some segments possibly need to be hidden here
						j++;
					}
				}
				if (AlwaysUpdate) {
					yield return new WaitForSeconds(UpdateRate);
				} else {
					yield return 0;
				}
			} while (AlwaysUpdate);
		}
		
		
		
	}
}
