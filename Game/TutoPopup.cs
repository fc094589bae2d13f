/*
 * One tutorial step popup: ShowPopup reads button arguments sent by TutoPopupsController and wires
 * Next and Back to the current tutorial controller, and each button closes the popup with OnFinish
 * before acting. The last step stops the tutorial instead of advancing.
 */
using UnityEngine;

public class TutoPopup : AbstractValbezoPopup
{
    public UILabelValbezo _buttonOkLabel;
    public UIButton _buttonBack;

    public System.Action _callbackPrev;
    public System.Action _callBackNext;

    private bool _isLast;

    private void OnClickOK()
    {
        OnFinish();

        CavemenSingleton.InGameFlow.StopTuto();
    }

    public override void ShowPopup(object[] args)
    {
        if (args == null)
        {
            return;
        }

        // args[0] is the OK label key; a non-empty args[1] enables Back; a third argument equal to
        // LastPopup marks the end and drops the next callback.
        if (args.Length > 0)
        {
            _buttonOkLabel.KeyLoc = args[0] as string;
            if (_buttonBack != null)
            {
                _buttonBack.enabled = false;
            }
            
            _callBackNext = CavemenSingleton.TutoPopupsManager.CurrentTutoController.OnClickNextButton;
        }
        if (args.Length >= 2 && !string.IsNullOrEmpty(args[1] as string))
        {
            if (_buttonBack != null)
            {
                _buttonBack.enabled = true;
            }
            _callbackPrev = CavemenSingleton.TutoPopupsManager.CurrentTutoController.OnClickBackButton;
        }
        if (args.Length == 3 && args[2].Equals("LastPopup"))
        {
            _isLast = true;
            _callBackNext = null;
        }

        if (CavemenSingleton.InGameFlow.InGame)
        {
            CavemenSingleton.InGameFlow.StartTuto();
        }
    }

    public override void OnBackActionCalled()
    {

    }

    public void OnClickNext()
    {
        // OnFinish runs first so this popup closes before the next is asked for.
        OnFinish();

        if (_isLast)
        {
            CavemenSingleton.InGameFlow.StopTuto();
        }
        if (_callBackNext != null)
        {
            _callBackNext();
        }
    }

    void OnClickBack()
    {
        OnFinish();

        if (_callbackPrev != null)
        {
            _callbackPrev();
        }
    }
}
