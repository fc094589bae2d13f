/*
 * Message popup with a title key and a description key. It pauses an active game while shown, and
 * on OK or back resumes the game only if it was not already paused.
 */
using UnityEngine;

public class SimpleTextPopup : AbstractValbezoPopup
{
    public UILabel titleLabel;
    public UILabel descLabel;

    private bool _wasPausedBeforeShowPopup;

    private void OnClickOK()
    {
        OnFinish();
        if (InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
            InGameScene.Resume();
    }

    public override void ShowPopup(object[] args)
    {
        // init then show
        if (args == null)
            return;
        // Exactly two arguments, the title key then the description key, are required; otherwise
        // the labels and pause state are left untouched.
        if (args.Length != 2)
        {
            Debug.Log("I need a title and desc key loc");
            return;
        }

        // show the popup
        titleLabel.GetComponent<UILabelValbezo>().KeyLoc = args[0] as string;
        descLabel.GetComponent<UILabelValbezo>().KeyLoc = args[1] as string;
        _wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
        if (InGameScene.IsInGame)
            InGameScene.Pause();
    }

    public override void OnBackActionCalled()
    {
        OnClickOK();
    }
}
