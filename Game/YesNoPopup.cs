/*
 * Yes/no confirmation popup. ShowPopup takes args as {title key, description key, yes Action, no
 * Action}, each button runs its callback and then OnFinish, and the back action counts as No.
 */
using UnityEngine;

public class YesNoPopup : AbstractValbezoPopup
{
    public UILabelValbezo titleLabel;
    public UILabelValbezo descLabel;
    private System.Action _callbackYes;
    private System.Action _callbackNo;

    public override void ShowPopup(object[] args)
    {
        if(args==null)
        {
            return;
        }
        // With fewer than four args nothing is set, so on a new instance both callbacks stay null
        // and the buttons only close the popup.
        if (args.Length < 4)
        {
            ValbezoDebug.Log("I need a title,a desc key loc and a callback for Yes and No");
        }
        else
        {
            if (titleLabel == null)
            {
                ValbezoDebug.LogWarning("[SimpleTextPopup] : titleLabel is not defined !");
            }
            else
            {
                titleLabel.KeyLoc = args[0] as string;
            }

            if (descLabel == null)
            {
                ValbezoDebug.LogWarning("[SimpleTextPopup] : descLabel is not defined !");
            }

            else
            {
                descLabel.KeyLoc = args[1] as string;
            }
            // Direct casts accept null but throw InvalidCastException for a non-Action; the label
            // keys use as, so a non-string becomes null.
            _callbackYes = (System.Action)args[2];
            _callbackNo = (System.Action)args[3];
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickNo();
    }

    private void OnClickYes()
    {
        if (_callbackYes != null)
        {
            _callbackYes();
        }
        OnFinish();
    }

    private void OnClickNo()
    {
        if (_callbackNo != null)
        {
            _callbackNo();
        }
        OnFinish();
    }
}
