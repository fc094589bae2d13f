/*
 * Drives the game-over screen that offers a continue. On entry it resets its flags, subscribes to
 * the end of the rescue-team timer, and writes the owned/needed continue counts into its labels.
 * Update mirrors the timer ratio on a filled sprite. If the timer ends or the player surrenders,
 * the screen moves to the result screen. OnContinue either spends owned continues to resume the
 * wave, or stops the timer and hands off to the purchase popup.
 */
using UnityEngine;
using System;
using Valbezo;

public class ContinueCavemenScreen : MonoBehaviour {

	[SerializeField]
	private UIPanel _resultScreen;

	[SerializeField]
	private AbstractValbezoPopup _buyContinuesPopup;
	
	[SerializeField]
	private UIFilledSprite _filledSprite;

	/// <summary>
	/// The Continue game item, whose owned count is compared with _nbContinueNeeded.
	/// </summary>
	private GameItem shop;
	/// <summary>
	/// onSwitchStartExit detaches the timer handler only when Surrender has not already done so.
	/// </summary>
	private bool _continueHasBeenUsed;
	private bool _hasSurrended;
	private int _nbContinueNeeded;
	
	[SerializeField]
	private SimpleFx _soundGameOver;
	
	void onSwitchMiddle(){
		_hasSurrended = false;
		_continueHasBeenUsed = false;
		WaveManager.RescueTeamHasFinishedEvent += TimerContinueHasFinishedEvent;
		shop = Shop.Instance.GetGameItem("Continue");
		CountContinues();
		_filledSprite.fillAmount = 0f;
		
		if(_soundGameOver != null){
			_soundGameOver.StartFx();
		}
	}
	
	/// <summary>
	/// Clamp01 keeps the fill between 0 and 1 whatever ratio the wave manager reports.
	/// </summary>
	void Update(){
		if(CavemenSingleton.WaveManagerInstance != null)
			_filledSprite.fillAmount = Mathf.Clamp01(CavemenSingleton.WaveManagerInstance.RescueTeamTimerRatio);
	}
	
	void TimerContinueHasFinishedEvent(bool isVictory, WaveManager.EDifficulty difficulty){
		Surrender();
	}
	
	/// <summary>
	/// A player-initiated surrender also ends the mission. The timer path in
	/// TimerContinueHasFinishedEvent goes straight to Surrender instead.
	/// </summary>
	void OnSurrender(){
		CavemenSingleton.WaveManagerInstance.SurrenderMission();
		Surrender();
	}
	
	void Surrender(){
		_hasSurrended = true;
		WaveManager.RescueTeamHasFinishedEvent -= TimerContinueHasFinishedEvent;
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _resultScreen, ETransitionType.Fade);
	}
	
	public void GetMoreCoins(){
		CoinsPopupManager.DisplayCoinsPopup();
	}
	
	void onSwitchStartExit(){
		if(!_hasSurrended)
			WaveManager.RescueTeamHasFinishedEvent -= TimerContinueHasFinishedEvent;
	}
		
	private void CountContinues(){
		UILabel[] lablesInChild3 = GetComponentsInChildren<UILabel>();
		_nbContinueNeeded = CavemenSingleton.WaveManagerInstance.NbContinueshasNeeded;
		for(int i = 0; i < lablesInChild3.Length; i++){
			if(lablesInChild3[i].name.Equals("Label_NbContinues")){
				UILabel label = lablesInChild3[i];
				// Shows owned over needed; for example, 1/3 when one continue is owned and three
				// are needed.
				label.text = shop.OwnedCount.ToString() + "/" + _nbContinueNeeded.ToString();
			}else if(lablesInChild3[i].name.Equals("Label_NeedForContinue")){
				UILabel label = lablesInChild3[i];
				string needContinuesString = ValbezoLocManager.GetLocalisation("Menu_ContinueNeeded");
				// The @Number@ placeholder in the localised text receives the needed count.
				needContinuesString = needContinuesString.Replace("@Number@", _nbContinueNeeded.ToString());

				label.text = needContinuesString;
			}
		}
	}
	
	public void OnContinue(){
		if(shop.OwnedCount >= _nbContinueNeeded){
			Continue();
		}else{
			// The timer is stopped before the purchase popup opens. The arguments follow the order
			// BuyContinuesPopup.ShowPopup reads: count as a string, HUD panel, result screen.
			CavemenSingleton.WaveManagerInstance.StopContinueTimerAndSubscribe();
			UIPanel inGamePanel = CavemenSingleton.LevelManager.HUDInGame;
			NotificationsManager.AskForPopup(_buyContinuesPopup, new object[]{_nbContinueNeeded.ToString(), inGamePanel, _resultScreen}, false);
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), null, ETransitionType.None);
		}
	}
	
	private void Continue(){
		_continueHasBeenUsed = true;
		// Spends the full need at once, then resumes the wave and reactivates the in-game HUD
		// before fading out.
		shop.SetOwnedCount(shop.OwnedCount - _nbContinueNeeded);
		CavemenSingleton.WaveManagerInstance.Continue();
		ViewPortManagement.ChangeManualHeightInGame();
		UIPanel inGamePanel = CavemenSingleton.LevelManager.HUDInGame;
		NGUITools.SetActiveSelf(inGamePanel.gameObject, true);
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), null, ETransitionType.Fade);
	}
}
