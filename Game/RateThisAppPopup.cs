/*
 * Runs a rating prompt: "No" and the back action only close it. "Yes" also starts the rating flow
 * and stores AcceptedRateThisApp as true in the environment settings.
 */
using Valbezo.Game;
using UnityEngine;

public class RateThisAppPopup : AbstractValbezoPopup
{
    void OnClickNo()
    {
        OnFinish();
    }

    void OnClickYes()
    {
        OnFinish();

        Valbezo.RateThisApp.Instance.LaunchRateThisApp();

        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_ENVIRONMENT_SETTINGS,
                                          "AcceptedRateThisApp", true);
    }

    public override void ShowPopup(object[] args)
    {
        
    }

    public override void OnBackActionCalled()
    {
        OnClickNo();
    }
}
