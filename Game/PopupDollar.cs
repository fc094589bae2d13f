/*
 * Currency purchase popup that shows either the in-app purchase content or the alternative content
 * depending on the build type, and pauses an active game while open.
 */
using System;
using Valbezo;
using UnityEngine;

public class PopupDollar : AbstractValbezoPopup
{
	private bool _wasPausedBeforeShowPopup;
	[SerializeField]
	private GameObject _inAppGameObject;
	[SerializeField]
	private GameObject _noInAppGameObject;

	public override void ShowPopup(object[] args)
	{
		// Builds without the type variable count as in-app, and only the value "premium" switches
		// to the no-purchase content.
		bool applicationTypeWithInApp = true;
		if (BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type"))
		{
			applicationTypeWithInApp = !BuildConfigVariables.Instance["valbezo.application.type"].Equals("premium");
		}

		if (_inAppGameObject != null)
			_inAppGameObject.SetActive(applicationTypeWithInApp);
		if (_noInAppGameObject != null)
			_noInAppGameObject.SetActive(!applicationTypeWithInApp);

		if (applicationTypeWithInApp)
		{

			foreach (DollarPurchaseItem dollarPurchaseItem in GetComponentsInChildren<DollarPurchaseItem>())
			{
			}

		}
		// Remembers whether the game was already paused, so closing resumes it only if this popup
		// paused it.
		_wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
		if (InGameScene.IsInGame)
			InGameScene.Pause();
	}
	
	void OnExit()
	{
		OnFinish();
		if (InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
			InGameScene.Resume();
	}

	public override void OnBackActionCalled()
	{
		OnExit();
	}
}
