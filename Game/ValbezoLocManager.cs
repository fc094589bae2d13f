/*
 * Keeps one static key-to-text map, built lazily on the first lookup or added entry and rebuilt
 * whenever ForceCurrentLanguage is called. LoadXml picks the language through GetCurrentLanguage
 * and GetCurrentLanguageSuffix, loads the matching TextData resource and parses its TextEntry
 * elements into the map. It then raises the preloading event before the GUI event. A lookup
 * returns the stored text or, when the key is missing, the key itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Valbezo.Utils;

public class ValbezoLocManager
{
    /// <summary>
    /// Each member carries the value of the SystemLanguage member with the same name, so casting
    /// between the two enums keeps the language, and the IsDefined name check works.
    /// </summary>
    public enum AvailableLanguages
    {
        French = SystemLanguage.French,
        English = SystemLanguage.English,
        Portuguese = SystemLanguage.Portuguese,
        German = SystemLanguage.German,
        Italian = SystemLanguage.Italian,
        Spanish = SystemLanguage.Spanish,
        Russian = SystemLanguage.Russian
    }

    public delegate void LanguageHasChanged();

    public static event LanguageHasChanged EventLanguageHasChangedForGUI;
    public static event LanguageHasChanged EventLanguageHasChangedForPreloading;

    private ValbezoLocManager()
    {

    }

    static bool bForceLanguage = false;

    /// <summary>
    /// This is read only while bForceLanguage is true, and ForceCurrentLanguage sets both together,
    /// so the initial value, which names no member, is never used.
    /// </summary>
    static AvailableLanguages curForcedLanguage = 0;

    static Dictionary<string, string> _locMap;

    static public string GetLocalisation(string sKey)
    {
        if (null == _locMap)
        {
            LoadXml();
        }

        if (sKey == string.Empty)
		{
			ValbezoDebug.LogError("[Loc] Key is empty !");
			
			return string.Empty;
		}

        string szTextLoc;

        if (_locMap.TryGetValue(sKey, out szTextLoc))
        {
            return szTextLoc;
        }

        ValbezoDebug.LogWarning("[Loc] " + sKey + " NOT FOUND ");

        // A missing entry shows its key instead of an empty string.
        return sKey;
    }

    /// <summary>
    /// This reloads even when activate is false, so turning the force off switches the map back to
    /// the system language and fires both change events.
    /// </summary>
    static public void ForceCurrentLanguage(AvailableLanguages forceLanguage, bool activate)
    {
        curForcedLanguage = forceLanguage;
        bForceLanguage = activate;

        LoadXml();
    }

	private static void LoadXml()
	{

        Stopwatch loadXmlTime = Stopwatch.StartNew();

        string szLangSuffix = GetCurrentLanguageSuffix();

        TextAsset textassetXml = (TextAsset)Resources.Load("Loc/TextData_" + szLangSuffix);

        if (textassetXml == null)
        {
            ValbezoDebug.LogError("Could not parse localization!");
            return;
        }


        string xmlString = textassetXml.text;
        xmlString = xmlString.Replace("{", string.Empty);
        xmlString = xmlString.Replace("}", string.Empty);
        var xmlParser = new XMLParser(xmlString);
        XMLElement rootNode = xmlParser.Parse();

        // A new map replaces the old one, so entries added through AddEntry are lost on every
        // reload.
        _locMap = new Dictionary<string, string>();

        var xmlNodeEnum = rootNode.Children.GetEnumerator();

        while (xmlNodeEnum.MoveNext())
        {
            if (!xmlNodeEnum.Current.value.Equals("TextEntry"))
                continue;

            string key = null;
            string text = null;

            foreach (XMLAttribute att in xmlNodeEnum.Current.Attributes)
            {
                if (att.name.Equals("key"))
                    key = att.value;
                else if (att.name.Equals("text"))
                    text = att.value;
            }

            // When a key repeats, the text of the first entry is kept and later entries are only
            // logged.
            if (null == key || null == text)
                ValbezoDebug.LogError("[Loc] Could not find required attributes 'key' and 'text' in TextEntry.");
            else if (!_locMap.ContainsKey(key))
                _locMap.Add(key, text);
            else 
                ValbezoDebug.LogError("[Loc] Duplicate text entry key in Loc Kit: " + key);
        }

        loadXmlTime.Stop();

        ValbezoDebug.Log("[Loc] load time xml " + loadXmlTime.ElapsedMilliseconds + " ms");

        if (null != EventLanguageHasChangedForPreloading)
            EventLanguageHasChangedForPreloading();

        if (null != EventLanguageHasChangedForGUI)
            EventLanguageHasChangedForGUI();
	}

	public static AvailableLanguages GetCurrentLanguage()
	{
		SystemLanguage curLangId = Application.systemLanguage;

		AvailableLanguages curLang;
		// For example, a system language of Japanese has no member of that name, so English is
		// chosen, giving the suffix eng and the resource Loc/TextData_eng.
		if (!System.Enum.IsDefined(typeof(AvailableLanguages), curLangId.ToString()))
			curLang = AvailableLanguages.English;
		else 
            curLang = (AvailableLanguages)curLangId;
		
		if (bForceLanguage)
			curLang = curForcedLanguage;
		
		return curLang;
	}
	
	public static string GetCurrentLanguageSuffix()
	{
        AvailableLanguages curLang = GetCurrentLanguage();
		switch (curLang)
		{
		case AvailableLanguages.French:
			return("fre");
		case AvailableLanguages.Spanish:
			return("spa");
            case AvailableLanguages.Italian:
                return ("ita");
            // Portuguese maps to the bre suffix, so its resource is Loc/TextData_bre.
            case AvailableLanguages.Portuguese:
                return ("bre");
            case AvailableLanguages.German:
                return ("ger");
            case AvailableLanguages.Russian:
                return ("rus");
            case AvailableLanguages.English:
                return ("eng");
            default:
                ValbezoDebug.LogWarning("[Loc] we shouldn't be here !!");
                return ("eng");
		}
	}

    /// <summary>
    /// This loads the map first if needed. An existing key is overwritten after a warning, and the
    /// entry lasts only until the next LoadXml.
    /// </summary>
    static public void AddEntry(string key, string val)
    {
        if (null == _locMap)
        {
            LoadXml();
        }

        if (_locMap.ContainsKey(key))
        {
            ValbezoDebug.LogWarning("[Loc] " + key + " already exist, is that normal ?");
        }

        _locMap[key] = val;
    }
}
