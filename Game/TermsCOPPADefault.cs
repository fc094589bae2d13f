/*
 * Default consent driver that keeps the player's age answer in player user settings under
 * "IsCOPPAAgeCriteriaMet". InitTerms stores the result callback; if an answer is already saved, it
 * reports that answer at once, and otherwise it calls the open function so the prompt can be
 * shown. ShowTerms attaches a COPPADefaultManager to the scene object named "COPPAManager" and
 * wires its buttons to OnCriteriaMetResult. That method saves the answer, synchronizes settings
 * and reports through the stored callback.
 */
using System;
using UnityEngine;
using Valbezo;

public class TermsCOPPADefault : TermsCOPPADriver
{
    /// <summary>
    /// Static, so the static result handler can write it; it reads false until InitTerms loads a
    /// saved answer or the player answers.
    /// </summary>
    protected static bool _bIsAgeCriteriaMet;
    static private Action<bool> _OnCriteriaResultCallback = null;

    private GameObject COPPAGameObject;

    public string GetUrlTOS()
    {
        return @"http://www.studio.example/legal/";
    }

    public string GetUrlForPrivacyPolicy()
    {
        return @"http://www.studio.example/privacy/";
    }

    public string GetUrlForEULA()
    {
        // for default COPPA implement no EULA
        Debug.LogWarning("[TermsCOPPADefault] Not available");
        return string.Empty;
    }

    public void InitTerms(Action NeedToOpenFct, Action<bool> OnCriteriaMetResultFct)
    {
        _OnCriteriaResultCallback = OnCriteriaMetResultFct;
        // The out argument fills the cached answer only from the stored value; false from the
        // lookup means the player has not answered yet.
        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "IsCOPPAAgeCriteriaMet", out _bIsAgeCriteriaMet) == false)
        {
            // not yet answered we need to display the data collection disclaimer (COPPA consent)
            if (NeedToOpenFct != null)
            {
                NeedToOpenFct();
            }
        }
        else
        {
            if (_OnCriteriaResultCallback != null)
            {
                _OnCriteriaResultCallback(_bIsAgeCriteriaMet);
            }
        }
    }

    public void ShowTerms()
    {
        COPPAGameObject = GameObject.Find(@"COPPAManager");

        if (COPPAGameObject == null)
        {
            Debug.LogError("[TermsCOPPADefault] Could not find the COPPA game object!");
            return;
        }
        // Each ShowTerms call adds another manager component to the same object.
        COPPADefaultManager coppaDefaultManager = COPPAGameObject.AddComponent<COPPADefaultManager>();
        coppaDefaultManager.OnCriteriaMetResult = OnCriteriaMetResult;
    }

    public bool IsAgeCriteriaMet()
    {
        return _bIsAgeCriteriaMet;
    }

    static private void OnCriteriaMetResult(bool bIsMet)
    {
        _bIsAgeCriteriaMet = bIsMet;

        // Saving here lets later InitTerms calls find the key and skip the prompt.
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.Player, "IsCOPPAAgeCriteriaMet", bIsMet);
        Valbezo.Game.UserSettings.Instance.Synchronize();

        if (_OnCriteriaResultCallback != null)
        {
            _OnCriteriaResultCallback(bIsMet);
        }
    }
}
