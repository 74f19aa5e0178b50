/*
 * Loads one language's strings from an XML app file into a shared LocalizationResources instance
 * and picks a matching font and size multiplier; the static T and res members expose the result.
 */
using UnityEngine;
using System;

public class Localization : MonoBehaviour {
	
	static LocalizationResources _res;
	public static string code = "default";
	public static LocalizationResources res { get { return _res; } }
	public static bool forceCopy = true;
	public static UnityEngine.Font font;
	public static float fontSizeMultiplier;
	public UnityEngine.Font[] fontList;
	public float[] fontSizeMultipliers;
	public static Localization inst;
	
	// A convenience function to get the text value (therefor the T)
	public static string T(string key) {
		// Returns null until Init or SaveResource has set the resources.
		if (_res!=null){
			return _res.GetTextByName(key);
		}
		return null;
	}
	// Use this for initialization
	public void Start () {
		// Always passes "en-US", so the system-language path runs only when Init is called with
		// "default".
		inst = this;
		Init("en-US");
	}
	
	public void Init(string code = "en-US") {
		if(code == "default") {
			code = GetDefaultLanguageCode(Application.systemLanguage.ToString());
		}
		
		string content = FileManager.LoadAppFile("LocalizationResources/" + code +  ".xml");
		// A missing or empty file falls back to the in-code default strings and reports "en-US".
		if (content != string.Empty) {
			// Qualified with the class name because the parameter shadows the static field.
			Localization.code = code;
			_res = XML.DeserializeObject<LocalizationResources>(content);
		} else {
			_res = new LocalizationResources();
			Localization.code = "en-US";
		}
		
		
		font = null;
		if (!string.IsNullOrEmpty(_res.FontName))
		{
			font = Array.Find(fontList, f => f.name == _res.FontName);
			if (font)
			{
				int fontIndex = Array.IndexOf(fontList, font);
				// fontSizeMultipliers is parallel to fontList by index.
				fontSizeMultiplier = fontSizeMultipliers[fontIndex];
			}
		}
		
		if (font == null)
		{
			// Falls back to the first entry, so both arrays need at least one element.
			font = fontList[0];
			fontSizeMultiplier = fontSizeMultipliers[0];
		}
	}
	
	public static void SaveResource(string code = "en-US", LocalizationResources r = null) {
		
		if (r == null) r = new LocalizationResources();
		string xml = XML.SerializeObject(r);
		FileManager.SaveUserFile("LocalizationResources/" + code + ".xml", xml);
		_res = r;
	}
	
	private static string GetDefaultLanguageCode(string defaultLanguage) {
        // Every language maps to "en-US".
        switch (defaultLanguage.ToLower()) {
		default:
			return "en-US";
		}
	}
}
