/*
 * Shows the card-type result popup, wrapped between InGameFlow.StartTuto and StopTuto, and ends
 * the step when the player closes it.
 */
using UnityEngine;

public class TutorialCardTypeResult : AbstractTuto
{
	private AbstractTuto.TutoEnded 	_endCallback;
	
	public override void Init()
	{
		
	}

	public override void StartTuto(AbstractTuto.TutoEnded callback)
	{
		
		_endCallback = callback;
		CavemenSingleton.InGameFlow.StartTuto();
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("19c-CardTypeResult", PopupClosed);
    }

	public override void PopupClosed()
	{
		CavemenSingleton.InGameFlow.StopTuto();
		if(_endCallback != null)
		{
			_endCallback(this);
		}
	}
}
