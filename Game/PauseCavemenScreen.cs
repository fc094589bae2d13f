/*
 * Runs the in-game pause screen: it resumes play, restarts the level, returns to the main menu,
 * and shows the money total and mission progress. On the first Start, Init binds the child labels
 * and sprites by their object names and OnBegin fills them; later refreshes go through
 * onSwitchMiddle. OnBegin subscribes to the shop's money event and onSwitchStartExit unsubscribes,
 * so the money label follows the shop only between those two calls. Leaving for the menu or
 * restarting first merges the looted cards into the player's cards, then shows the loading panel
 * until the next scene state is ready.
 */
using System;
using UnityEngine;

public class PauseCavemenScreen : MonoBehaviour
{

  [SerializeField] UIPanel _mainMenu;
  [SerializeField] UIPanel _loadingPanel;
  [SerializeField] UIPanel _pauseNormal;
  [SerializeField] UIPanel _pauseTuto;
  [SerializeField] UIButton _tutoLeaveButton;

  public UIAnchor refAnchorForPanels;
  public AbstractValbezoPopup PopupConfirmExitGame;

  public static Action OnBackToMenuClicked;
  public static Action OnTryAgainClicked;
  
  /// <summary>
  /// These arrays have three slots and Init fills them by child name. Slot i holds the i-th entry
  /// of CurrentMissions in GetMissionInformations.
  /// </summary>
  private UILabel[] _missionLabel = new UILabel[3];
  private UILabel[] _missionProgressLabel = new UILabel[3];
  private UILabel _labelMoney = new UILabel();
  private UILabel _titleInfo = new UILabel();
  private UISprite[] _checkSprite = new UISprite[3];
  /// <summary>
  /// This stays true until Start finishes, so onSwitchMiddle only calls OnBegin again on later
  /// displays and does not repeat Start's first fill.
  /// </summary>
  private bool _firstGame = true;



  /// <summary>
  /// Resumes the game flow, adjusts the in-game viewport height and reactivates the HUD. It then
  /// switches this panel out with no target panel.
  /// </summary>
  private void OnResume()
  {
    CavemenSingleton.InGameFlow.Resume();
    UIPanel hudInGame = CavemenSingleton.LevelManager.HUDInGame;
    ViewPortManagement.ChangeManualHeightInGame();
    NGUITools.SetActiveSelf(hudInGame.gameObject, true);
    NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), null);
  }

  private void DisplayLoading(bool state)
  {
    NavigationManager.SetActiveState(_loadingPanel.transform, state);
  }

  /// <summary>
  /// Raises the static callback, shows the loading panel and merges the looted cards before asking
  /// MenuFlow to go back. InGameUnloaded is passed as the completion callback, so the loading panel
  /// is hidden only after the unload.
  /// </summary>
  private void BackToMenu()
  {
    if (OnBackToMenuClicked != null)
    {
      OnBackToMenuClicked();
    }
    DisplayLoading(true);
    CavemenSingleton.DeckManager.AddLootedCardsToPlayerCards();
    CavemenSingleton.MenuFlow.GoBackToMenu(InGameUnloaded);
  }

  public void InGameUnloaded()
  {
    DisplayLoading(false);
    NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _mainMenu);
  }

  /// <summary>
  /// All of the restart work runs inside the interstitial callback, so nothing happens until
  /// ShowInterstitial calls it. The callback's argument is ignored.
  /// </summary>
  private void OnTryAgain()
  {
    InterstitialManager.Instance.ShowInterstitial(
      obj =>
      {
        if (OnTryAgainClicked != null)
        {
          OnTryAgainClicked();
        }
        NavigationManager.SetActiveState(GetComponent<UIPanel>().transform,false);
        DisplayLoading(true);
        CavemenSingleton.DeckManager.AddLootedCardsToPlayerCards();
        CavemenSingleton.InGameFlow.RestartInGame();
      }
    );

  }

  public void GetMoreCoins()
  {
    CoinsPopupManager.DisplayCoinsPopup();

  }

  /// <summary>
  /// Init must run before OnBegin, because OnBegin writes into the labels that Init binds.
  /// </summary>
  void Start()
  {
    Init();
    OnBegin();
    _firstGame = false;
    HandleButtonLeave();
   
  }

  /// <summary>
  /// When TutorialEnded is false, the tutorial pause variant is shown and the money and missions
  /// are not refreshed. Otherwise the normal variant is shown and refreshed, except on the first
  /// display, which Start already filled.
  /// </summary>
  void onSwitchMiddle()
  {
    bool isTutoDone;
    Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "TutorialEnded", out isTutoDone);
    if (!isTutoDone)
    {
      EnablePauseTuto(true);
    }
    else
    {
      EnablePauseTuto(false);
      if (!_firstGame)
      {
        OnBegin();
      }
    }
  }

  void EnablePauseTuto(bool state)
  {
    _pauseTuto.gameObject.SetActive(state);
    _pauseNormal.gameObject.SetActive(!state);
  }

  /// <summary>
  /// Pairs with the subscription in OnBegin, so that money changes stop updating the label once the
  /// panel leaves.
  /// </summary>
  void onSwitchStartExit()
  {
    Valbezo.Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;
  }

  void MoneyTotalHasChanged(int newMoney )
  {
    _labelMoney.text = newMoney.ToString();
  }

  /// <summary>
  /// Binds each widget by its exact object name. Names that match nothing are ignored, and their
  /// slots keep their initial values.
  /// </summary>
  void Init()
  {

    UILabel[] labels = GetComponentsInChildren<UILabel>();
    for (int i = 0; i < labels.Length; i++)
    {
      if (labels[i].name.Equals("Label_Mission1"))
      {
        _missionLabel[0] = labels[i];
      }
      else if (labels[i].name.Equals("Label_TitleInfos"))
      {
        _titleInfo = labels[i];
      }
      else if (labels[i].name.Equals("Label_Mission2"))
      {
        _missionLabel[1] = labels[i];
      }
      else if (labels[i].name.Equals("Label_ProgressMission1"))
      {
        _missionProgressLabel[0] = labels[i];
      }
      else if (labels[i].name.Equals("Label_ProgressMission2"))
      {
        _missionProgressLabel[1] = labels[i];
      }
      else if (labels[i].name.Equals("Label_ProgressMission3"))
      {
        _missionProgressLabel[2] = labels[i];
      }
      else if (labels[i].name.Equals("Label_MoneyTop"))
      {
        _labelMoney = labels[i];
      } 
      else if (labels[i].name.Equals("Label_Mission3"))
      {
        _missionLabel[2] = labels[i];
      } 
      else { }
    }
    UISprite[] sprites = GetComponentsInChildren<UISprite>();
    for (int i = 0; i < sprites.Length; i++)
    {
      if (sprites[i].name.Equals("Sprite_Check1"))
      {
        _checkSprite[0] = sprites[i];
      }
      else if (sprites[i].name.Equals("Sprite_Check2"))
      {
        _checkSprite[1] = sprites[i];
      }
      else if (sprites[i].name.Equals("Sprite_Check3"))
      {
        _checkSprite[2] = sprites[i];
      }
      else { }

    }
  }

  void OnBegin()
  {
    _labelMoney.text = Valbezo.Shop.Instance.CurrentMoney.ToString();
    Valbezo.Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;
    SerializedPriceEntry[] listSerial = GetComponentsInChildren<SerializedPriceEntry>();
    foreach (SerializedPriceEntry serial in listSerial)
    {
      serial.ReInit();
    }
    GetMissionInformations();
  }

  /// <summary>
  /// This method expects at most three current missions, because each slot array has three entries.
  /// For each mission it sets the check mark, the localisation key of the name, and the progress
  /// text.
  /// </summary>
  private void GetMissionInformations()
  {
    int j = 0;
    int nbOfMissionSucceded = 0;
    foreach (IMission mission in CavemenSingleton.MissionManager.CurrentMissions)
    {
      if (mission.Succeeded)
      {
        nbOfMissionSucceded++;
      }
      _checkSprite[j].enabled = mission.Succeeded;
      _missionLabel[j].GetComponent<UILabelValbezo>().KeyLoc = mission.Name;
      GetProgressMission(j, mission);
      j++;
    }

    // For example, two succeeded missions produce "2 / 3  x3": the multiplier is the success count
    // plus one.
    _titleInfo.text = nbOfMissionSucceded.ToString() + " / 3  x" + (nbOfMissionSucceded+1) .ToString();
  }

  /// <summary>
  /// Writes "count / target" for the mission's concrete type. Hut missions truncate the elapsed
  /// timer to an int, so 12.7 shows as "12". Other mission types leave the label unchanged.
  /// </summary>
  private void GetProgressMission(int j, IMission mission)
  {
    if (mission is BeatMission)
    {
      _missionProgressLabel[j].text = (mission as BeatMission).BeatCount + " / " + (mission as BeatMission).BeatProperties.BeatNumber;
    }
    else if (mission is CollectCoinsMission)
    {
      _missionProgressLabel[j].text = (mission as CollectCoinsMission).CollectCount + " / " + (mission as CollectCoinsMission).CollectCoinsProperties.NbCoins;
    }
    else if (mission is CollectCardsMission)
    {
      _missionProgressLabel[j].text = (mission as CollectCardsMission).CollectCount + " / " + (mission as CollectCardsMission).CollectCardsProperties.NbCard;
    }
    else if (mission is HutMission)
    {
      _missionProgressLabel[j].text = (int)((mission as HutMission).Timer.timerTime) + " / " + (mission as HutMission).Timer.TimerDuration;
    }
  }

  void HandleButtonLeave()
  {
    // Removes the tutorial leave button unless the build variable valbezo.displayQuitButton is
    // true.
    if (!BuildConfigVariables.Instance.GetVariableAsBool("valbezo.displayQuitButton"))
    {
      Destroy(_tutoLeaveButton.gameObject);
    }
  }

  void OnLeave()
  {
    // Passes the title and description keys, this object's name and a null to the confirmation
    // popup.
    string[] array = {"ExitGameConfirmPopup_Title","ExitGameConfirmPopup_Desc", name, null };
    NotificationsManager.AskForPopup(PopupConfirmExitGame, refAnchorForPanels.transform,array);
  }
}
