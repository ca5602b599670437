/*
 * Loads interface strings once, on first request. A German system language selects the german
 * resource and anything else selects english. Each "text" element fills the next slot in file
 * order, so an index is an element's position. A missing file leaves every slot null.
 */
using System.IO;
using System.Xml;
using UnityEngine;

public static class Language {

	static string language;

	static string[] text = new string[50];

	static bool isReady = false;

	public static void Init () {
		language = Application.systemLanguage==SystemLanguage.German ? "german" : "english";

		string filePath = "Languages/" + language;

		Debug.Log("Reading language file: " + filePath);

		TextAsset file = Resources.Load(filePath) as TextAsset;

		
		int i=0;
		
		if(file!=null) {
			XmlTextReader reader = new XmlTextReader (new StringReader (file.text));  
			reader.XmlResolver = null;
			while (reader.Read()) {
				if(reader.Name == "text") {
					text[i++] = reader.ReadString();
				}
			}
		}

		isReady = true;
	}

	public static string GetText (int index) {
		// Lazy initialisation: the first call from either getter loads the file.
		if(!isReady) {
			Init();
		}

		return text[index];
	}

	public static string GetLanguage () {
		if(!isReady) {
			Init();
		}
		return language;
	}

}
