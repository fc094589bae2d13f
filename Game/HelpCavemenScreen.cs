/*
 * Help screen that slides back to the options panel and sets up its paged child panel once
 * switched in.
 */
using UnityEngine;

public class HelpCavemenScreen : MonoBehaviour {

	[SerializeField]
	private UIPanel _optionsPanel;
	
	public void Back()
	{
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _optionsPanel, ETransitionType.FromLeft);
	}
	
	void onSwitchFinished()
	{
		GetComponentInChildren<SlidingPanelPagedButtons>().InitPanel();
	}
}
