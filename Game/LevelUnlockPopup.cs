/*
 * Popup that sets its title and description localization keys from a passed prefix and finishes
 * through the base class on OK or back.
 */
using UnityEngine;


public class LevelUnlockPopup : AbstractValbezoPopup {

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel descLabel;

    private void OnClickOk()
    {
        base.OnFinish();
    }

    /// <summary>
    /// Params :
    /// arg[0] : string => prefix of the localization keys
    /// </summary>
    /// <param name="args"></param>
    public override void ShowPopup(object[] args)
    {

        // With an empty array the labels keep their current keys.
        if (args.Length >= 1)
        {
			titleLabel.GetComponent<UILabelValbezo>().KeyLoc = (args[0] as string) + "_Unlocked_Title";
			descLabel.GetComponent<UILabelValbezo>().KeyLoc = (args[0] as string) + "_Unlocked_Desc";
		}
    }

    public override void OnBackActionCalled()
    {
        OnClickOk();
    }
}
