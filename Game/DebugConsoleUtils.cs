/*
 * Console command handlers for testing: each method taking object[] reads its argument as
 * args[0].ToString() and forwards it to language, save, popup, resolution, UI panel or cloud
 * services. Handlers that read args[0] need at least one element in the array. Unrecognised
 * strings in SwitchLang, AskForPopup and Cloud do nothing. Both cloud commands route reported
 * conflicts through ConflictManager. ShowGraphicInfo toggles an OnGUI overlay of device and
 * quality information.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Valbezo;
using Valbezo.Game;
using UnityEngine;

using Random = UnityEngine.Random;

public class DebugConsoleUtils : MonoBehaviour
{
	/// <summary>
	/// Popup sources for AskForPopup; each must carry an AbstractValbezoPopup component.
	/// </summary>
	public MonoBehaviour Popup1;
	public MonoBehaviour Popup2;
	public MonoBehaviour PopupParent;
	public MonoBehaviour PopupMoney;
	
	public void SwitchLang(object[] args)
	{
	    // Codes are matched exactly and case-sensitively against the six listed values.
	    String langParam = args[0].ToString();

		if(langParam == "fre")
		{
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.French, true);
		}
		else if(langParam == "ita")
		{
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.Italian, true);
		}
		else if(langParam == "spa")
		{
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.Spanish, true);
		}
		else if(langParam == "ger")
		{
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.German, true);
		}
		else if(langParam == "eng")
		{
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.English, true);
		}
		else if(langParam == "bre")
		{
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.Portuguese, true);
		}
	}

	/// <summary>
	/// SaveGame, LoadGame and DeleteSaveFile ignore args, so they accept an empty array.
	/// </summary>
	public void SaveGame(object[] args)
	{
	    UserSettings.Instance.Synchronize();
	}

	public void LoadGame(object[] args)
	{
	    UserSettings.Instance.Restore();
	}

    public void DeleteSaveFile(object[] args)
    {
        UserSettingsSerialization.CleanSave();
    }

	public void SetRandomValues(object[] args)
	{
	    // Writes a Vector3 and a bool into the Player dictionary, then reads the vector back and
	    // prints it to check the round trip; DisplayValues reads both keys again later.
	    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "Vect", new Vector3(10,15,20));
	    UserSettings.Instance.SetStoredValue(EEnvDict.Player, "booltest", true);

	    Vector3 v;
	    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "Vect", out v);
	    MonoBehaviour.print("vec " + v);
	}

	public void DisplayValues(object[] args)
	{
	    Vector3 v;
	    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "Vect", out v);
	    MonoBehaviour.print("vec " + v);

	    bool b;

	    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "booltest", out b);
	    MonoBehaviour.print("booltest " + b);
	}

	public void DisplayPlayerSave(object[] args)
	{
	    Dictionary<string, object> output;

	    // Logs one line per entry of the Player dictionary, formatted as key: value.
	    UserSettings.Instance.GetEnvironnementDict(EEnvDict.Player, out output);

	    foreach (var item in output)
	    {
	        Debug.Log(item.Key + ": " + item.Value);
	    }
	}

    public void AskForPopup( object[] args )
    {
        String popupType = args[0].ToString();
        if( popupType == "Popup1" )
        {
            if( Popup1 )
            {
                // Every popup is anchored to the AnchorCenter found under the main UI camera.
                NotificationsManager.AskForPopup( Popup1.GetComponent< AbstractValbezoPopup >(), UICamera.mainCamera.GetComponentInChildren< AnchorCenter >().transform );
            }
        }
        else if( popupType == "Popup2" )
        {
            object[] param = new object[] { "testarguments" };
            // Popup2 receives a one-element argument array; PopupMoney instead passes null
            // arguments and true as the fourth parameter.
            NotificationsManager.AskForPopup( Popup2.GetComponent< AbstractValbezoPopup >(), UICamera.mainCamera.GetComponentInChildren< AnchorCenter >().transform, param );
        }
        else if( popupType == "PopupMoney" )
        {
            NotificationsManager.AskForPopup( PopupMoney.GetComponent< AbstractValbezoPopup >(), UICamera.mainCamera.GetComponentInChildren< AnchorCenter >().transform, null, true );
        }
    }

    public void SetResolution(object[] args)
    {
        // Accepts strings like "1280x720", giving x = 1280 and y = 720, which are applied
        // fullscreen.
        Regex match = new Regex("^(?<x>[0-9]*)x(?<y>[0-9]*)$");

        var s = args[0].ToString();
        Match regexMatch = match.Match(s);

        Int32 x = 0;
        Int32 y = 0;

        bool parseOk = true;
        parseOk = parseOk && regexMatch.Success && regexMatch.Groups["x"].Success &&
                  regexMatch.Groups["y"].Success;
        // The && chain stops at the first failure, so TryParse is skipped when the regex fails;
        // "x720" matches but its empty x group fails TryParse, and a number above Int32.MaxValue
        // fails it too, both ending in the error log.
        parseOk = parseOk && Int32.TryParse(regexMatch.Groups["x"].Value, out x);
        parseOk = parseOk && Int32.TryParse(regexMatch.Groups["y"].Value, out y);

        if (parseOk)
        {
            Screen.SetResolution(x, y, true);
        }
        else
        {
            Debug.LogError("Could not parse resolution from argument: " + s);
        }
    }

    public void RemoveUIPanel(object[] args)
    {
        var target = args[0].ToString();

        // Disables, without destroying, every UIPanel whose name exactly equals the argument, so
        // several panels can be hit at once.
        var panels = FindObjectsOfType(typeof(UIPanel));
        foreach (UIPanel item in panels)
        {
            if (item.name == target)
            {
                item.enabled = false;
            }
        }
    }
    public void ToggleBorderIcons()
    {
        var valuesCtrl = HUDInGameBFFControl.Instance.GetComponent<HUDInGameOnScreenIcons>();
        // Flips the border-icon flag on the HUD's HUDInGameOnScreenIcons component; takes no
        // arguments.
        valuesCtrl.DisplayBorderIcons = !valuesCtrl.DisplayBorderIcons;
    }

    // Resolve cloud conflict, by always choosing local save data.
    private void ConflictManager(SaveDataReadOnlyWrapper arg1, SaveDataReadOnlyWrapper arg2, AConflictIdentity conflictId)
    {
        // Keeps arg1 and passes itself as the conflict callback, so a conflict raised during
        // resolution goes through this same method again.
        UserSettings.Instance.ResolveCloudConflict(arg1, conflictId, delegate(EValbezoCloudError status)
        {
            ValbezoDebug.Log("[DebugConsoleUtils][ResolveCloudConflict] Finished with status: " + status);
        }, ConflictManager);
    }

    public void Cloud( object[] args )
    {
        String clouds = args[0].ToString();

        if( clouds == "SaveOnCloud" )
        {
            ValbezoDebug.Log("[DebugConsoleUtils] TestClouds/SaveOnCloud");
            // Completion only logs the status; conflicts go to ConflictManager.
            UserSettings.Instance.SaveOnCloud( delegate( EValbezoCloudError status )
            {
                ValbezoDebug.Log("[DebugConsoleUtils][SaveOnCloud] Finished with status: " + status);
            }, ConflictManager );
        }
        else if( clouds == "LoadFromCloud" )
        {
            Int32 level;
            // Logs playerLevelIndex before loading and again inside the completion callback, which
            // writes the captured local, so the two log lines show whether the load changed it.
            UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out level);
            ValbezoDebug.Log("[DebugConsoleUtils] TestClouds/LoadFromCloud. Current lvl:" + level);
            UserSettings.Instance.LoadFromCloud(delegate( EValbezoCloudError status )
                                                {
                                                    ValbezoDebug.Log("[DebugConsoleUtils][LoadFromCloud] Finished with status: " + status);

                                                    UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out level);
                                                    ValbezoDebug.Log("[DebugConsoleUtils] Current lvl:" + level);
                                                }, ConflictManager);
        }
    }

    /// <summary>
    /// Toggled by ShowGraphicInfo; while true, OnGUI draws the overlay on every GUI pass.
    /// </summary>
    private bool _bShowGraphInfo;

    //--------------------------
    //  Commandes for debug
    //--------------------------

    public void ShowGraphicInfo()
    {
        _bShowGraphInfo = !_bShowGraphInfo;
    }

    private void OnGUI()
    {
        if (_bShowGraphInfo)
        {
            int shaderlevel = SystemInfo.graphicsShaderLevel;
            int fillrate = SystemInfo.graphicsPixelFillrate;
            // Holds graphicsMemorySize and is printed under the vram label.
            int maxTextureSize = SystemInfo.graphicsMemorySize;
            int cpuCount = SystemInfo.processorCount;

            GUI.color = Color.red;
            GUI.backgroundColor = Color.black;
            GUI.contentColor = Color.red;

            // Black backing box spanning the screen width from y 40 to 135; GUI.color red also
            // tints it.
            GUI.Box(new Rect(0, 40, Screen.width, 95), string.Empty);

            GUIStyle myStyle = new GUIStyle();
            myStyle.normal.textColor = Color.red;
            myStyle.fontSize = 15;
            myStyle.alignment = TextAnchor.MiddleRight;
            myStyle.fontStyle = FontStyle.Bold;
            // Each label is right-aligned in an 80-pixel rect at Screen.width - 90, and rows step
            // down 15 pixels from y 10 to 85.
            Rect myRect = new Rect(Screen.width - 90, 10, 80, 80);

            GUI.Label(myRect, "Model : " + SystemInfo.deviceModel + " GraphProc : " + SystemInfo.graphicsDeviceName,
                myStyle);
            myRect = new Rect(Screen.width - 90, 25, 80, 80);
            // Shows both the active and the automatically chosen QualityConfigSystem configs for
            // comparison.
            GUI.Label(myRect, "Current GraphConfig : " + QualityConfigSystem.Instance.CurrentConfig, myStyle);

            myRect = new Rect(Screen.width - 90, 40, 80, 80);
            GUI.Label(myRect, "Config Auto : " + QualityConfigSystem.Instance.DefaultConfig, myStyle);

            myRect = new Rect(Screen.width - 90, 55, 80, 80);
            GUI.Label(myRect, "shaderlevel: " + shaderlevel + " fillrate " + fillrate + " vram " + maxTextureSize +
                              " cpus " + cpuCount, myStyle);

            myRect = new Rect(Screen.width - 90, 70, 80, 80);
            GUI.Label(myRect, "ScreenRes: " + Screen.width + " X " + Screen.height, myStyle);

            myRect = new Rect(Screen.width - 90, 85, 80, 80);
            // masterTextureLimit is the number of mipmap levels dropped from every texture, 0
            // meaning full resolution.
            GUI.Label(myRect, "QualityTexture : " + (QualitySettings.masterTextureLimit), myStyle);
        }
    }
}
