/*
 * Exit-game popup. Yes quits the application. No or the back button closes it, messages the
 * caller's No method, and resumes play if showing the popup paused the game.
 */
using UnityEngine;

public class PopupConfirmExitGame : AbstractValbezoPopup
{
    public UILabel titleLabel;
    public UILabel descLabel;

    public GameObject _target;
    public string _targetYesFunctionName;
    public string _targetNoFunctionName;
    
    private bool _hasPausedTheGame;

    private void OnClickNo()
    {
        OnFinish();
        _target.gameObject.SendMessage(_targetNoFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);

        if (_hasPausedTheGame)
        {
            CavemenSingleton.InGameFlow.SetInGameFlowState(CavemenInGameFlow.E_INGAME_STATE.INGAME);
        }
    }

    private void OnClickYes()
    {
        Debug.Log("[Menu] we quit");
        Application.Quit();
    }
    
    public override void ShowPopup(object[] args)
    {
        // init then show
        if (args == null)
            return;
        // Expects four arguments: the title key, the description key, the target object name and
        // the name of the method called on No.
        if (args.Length != 4)
        {
            Debug.Log("I need a title, a desc key loc, a target name and a no function target name.");
            return;
        }

        // show the popup

        titleLabel.GetComponent<UILabelValbezo>().KeyLoc = args[0] as string;
        descLabel.GetComponent<UILabelValbezo>().KeyLoc = args[1] as string;
        _target = GameObject.Find(args[2] as string);
        _targetNoFunctionName = args[3] as string;
        
        // The game is paused only when both the menu flow and the in-game flow report in-game, and
        // the flag records this so No can restore the INGAME state.
        if (CavemenSingleton.MenuFlow.InGame && CavemenSingleton.InGameFlow.InGame)
        {
            CavemenSingleton.InGameFlow.SetInGameFlowState(CavemenInGameFlow.E_INGAME_STATE.DISABLED);
            _hasPausedTheGame = true;
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickNo();
    }
}
