using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Blinks the upper and lower colon dots of every child named "display" by swapping the shader on
/// materials 1 (upper) and 2 (lower).
/// </summary>
public class SegmentColonDriver : MonoBehaviour {

	public bool IsEnabled = false;
	public float FlashRate = 2.0f;
	public bool HiDot = true;
	public bool LoDot = true;

	public bool TestMode = false;
	public event EventHandler OnUpdate;

	//backing variables
	public Color32 BackColor = new Color32(0,0,0,255);
	public Color32 DigitColor = new Color32(0,0,0,0);

	//
	//BEGIN private components
	//

	private bool _IsActive = false;
	private GameObject[] _displays;
	private Shader _shOn;
	private Shader _shOff;

	//
	//END private components
	//
	
	// Use this for initialization
	void Start () {
		_IsActive = IsEnabled;
		_shOn = Shader.Find("AlphaSelfIllum");
		_shOff = Shader.Find("Transparent/Diffuse");

		//initialize the display object tree
		System.Collections.Generic.List<GameObject> go = new System.Collections.Generic.List<GameObject>();
		foreach (Transform t in gameObject.GetComponentsInChildren<Transform>()) {
			if (t.name == "display") {
				go.Add(t.gameObject);
			} 
		}
		//convert the list into an array
		_displays = go.ToArray();
		
		SetDisplayColors();

		if (TestMode) {
			// Test mode stops blinking; with a zero rate the loop still refreshes and signals once
			// per second.
			FlashRate = 0;
			OnUpdate = TestUpdate;
		}
		StartCoroutine(DriveLights());
	}
	
	void SetDisplayColors() {
		// Background is forced opaque and digit colour fully transparent, so the shader alone
		// decides what shows.
		Color32 o = BackColor;
		o.a = 255;
		BackColor = o;

		o = DigitColor;
		o.a = 0;
		DigitColor = o;

		for (int i = 0; i < _displays.Length; i++) {
			_displays[i].GetComponent<Renderer>().materials[0].color = BackColor; //set the background color
			_displays[i].GetComponent<Renderer>().materials[1].color = DigitColor; //set the digit color
			_displays[i].GetComponent<Renderer>().materials[2].color = DigitColor; //set the digit color
		}
	}

	private void TestUpdate(object sender, EventArgs e) {
		Debug.Log("Test Colon Driver Response Activity");
	}

	private IEnumerator DriveLights() {
		while (true) {
			// Negative rates are clamped to zero, which stops blinking and holds the current
			// state.
			if (FlashRate < 0) FlashRate = 0;
			if (FlashRate > 0) {
				//iterate to toggle the display state
				_IsActive = (_IsActive ? false : true);
			}
			// The shader is chosen from the toggled state; IsEnabled false always forces the off
			// shader.
			Shader s = (_IsActive) ? _shOn : _shOff;
			if (!IsEnabled) s = _shOff;
			//apply update state
			for (int i = 0; i < _displays.Length; i++) {
				_displays[i].GetComponent<Renderer>().materials[1].shader = s;
				_displays[i].GetComponent<Renderer>().materials[2].shader = s;
				// A disabled dot is forced off after the shared shader is applied, so it never
				// lights.
				if (!LoDot) _displays[i].GetComponent<Renderer>().materials[2].shader = _shOff;
				if (!HiDot) _displays[i].GetComponent<Renderer>().materials[1].shader = _shOff;
			}
			//Signal (if needed)
			if (OnUpdate != null) OnUpdate(this, EventArgs.Empty);
			
			//wait for next cycle
			if (FlashRate <= 0) yield return new WaitForSeconds(1.0f);
			else yield return new WaitForSeconds(1.0f/FlashRate);
		}
	}
}
