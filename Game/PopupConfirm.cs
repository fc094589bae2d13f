/*
 * Confirmation popup: Yes closes it and sends a named message to a named scene object, while No
 * and the back button only close it.
 */
using UnityEngine;

public class PopupConfirm : AbstractValbezoPopup
{
    public UILabel titleLabel;
    public UILabel descLabel;
    public UIButtonMessage yesButton;
    public GameObject _target;
    public string _targetFunctionName;
    
    
    private void OnClickNo()
    {
        OnFinish();
    }
    
    private void OnClickYes()
    {
        OnFinish();

        // The popup's own GameObject is passed as the message argument, and a missing receiver
        // method is ignored.
        _target.gameObject.SendMessage(_targetFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
    
    public override void ShowPopup(object[] args)
    {
        // init then show
        if (args == null)
            return;
        // The arguments are the title key, description key, target object name and method name;
        // any other count leaves the popup as it was.
        if (args.Length != 4)
        {
            Debug.Log("I need a title, a desc key loc, a target name, and a function target name.");
            return;
        }

        // show the popup

		if (titleLabel != null)
		{
			titleLabel.GetComponent<UILabelValbezo>().KeyLoc = args[0] as string;
		}
        
        if (descLabel != null)
        {
            descLabel.GetComponent<UILabelValbezo>().KeyLoc = args[1] as string;
        }
        _target = GameObject.Find(args[2] as string);
        _targetFunctionName = args[3] as string;

    }
    public override void OnBackActionCalled()
    {
        OnClickNo();
    }
}
