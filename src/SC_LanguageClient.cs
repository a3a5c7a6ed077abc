using System;
using UnityEngine;
using UnityEngine.UI;

public class SC_LanguageClient : MonoBehaviour {
	public Text _txt;
	public int _id;
	public bool replace;
	// Use this for initialization
	void Start () {
		// The text is looked up by its id once, at start, so changing the language later does not
		// refresh this label.
		string text = SC_LanguageManager.GetText(_id);
		if (replace) {
			// When replace is set, every underscore becomes a line break.
			text = text.Replace ('_', '\n');
		}
		_txt.text = text;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
