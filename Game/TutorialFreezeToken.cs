/*
 * Init subscribes to the freeze token controller's static dropped and clicked events; the first
 * drop records the token's position and points the arrow at it. StartTuto stops the wave manager
 * and moves the camera to that position plus an offset. When the camera arrives, tapping and
 * looting are enabled and a popup and arrow are shown, and a reminder popup returns 20 unpaused
 * seconds after each close. Clicking a token stops the arrow, reports completion and lets loot
 * disappear again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFreezeToken : AbstractTuto
{
  [SerializeField] ArrowEffectData  _arrowEffect;

  private AbstractTuto.TutoEnded    _endCallback;
  private bool                      _inTuto;

  private bool                      _popupHasBeenClosed;
  private float                     _popupTimer = 0f;
  /// <summary>
  /// Stays at the origin if StartTuto runs before any token has dropped.
  /// </summary>
  Vector3                           _cameraPositon = new Vector3(0f,0f,0f);
  Vector3                           _aimOffset = new Vector3(0f,0f,-6f);

  public override void Init() 
  {
    LootableLongerPowerTokenController.OnDroppedEvent += FirstFreezeTokenDropped;
    LootableLongerPowerTokenController.OnClickedEvent += FirstFreezeTokenLooted;
  }

  void FirstFreezeTokenDropped(LootableLongerPowerTokenController sender)
  {
    _cameraPositon = sender.transform.position;
    _arrowEffect.Target = sender.transform;
    LootableLongerPowerTokenController.OnDroppedEvent -= FirstFreezeTokenDropped;
  }

  void FirstFreezeTokenLooted(LootableLongerPowerTokenController sender)
  {    
    CavemenSingleton.FeedbackArrowManager.StopEffect("TutorialFreezeToken");
    if (_endCallback != null)
    {
      _endCallback(this);
    }
    LootableItemController<PowerCard>.LootCanDisappear = true;
    _inTuto = false;
    LootableLongerPowerTokenController.OnClickedEvent -= FirstFreezeTokenLooted;
  }

  public override void StartTuto(TutoEnded callback)
  {
    CavemenSingleton.WaveManagerInstance.WaveManagerRunning = false;
    _endCallback = callback;
    CavemenSingleton.CameraControllerInstance.AimPoint(_cameraPositon + _aimOffset, CameraHasEnded);
  }

  void CameraHasEnded()
  {
    TapGesture.TapGestureEnabled = true;
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("15-FreezeToken", PopupClosed);

    List<ArrowEffectData> effectList = new List<ArrowEffectData>();
    effectList.Add(_arrowEffect);
    CavemenSingleton.FeedbackArrowManager.StartEffect("TutorialFreezeToken", effectList);

    _inTuto = true;
    InGameInputController.CanLootItem = true;
  }

  public override void PopupClosed()
  {
    _popupHasBeenClosed = true;
  }

  void Update()
  {
    if (CavemenSingleton.InGameFlow.Paused || !_inTuto)
      return;

    if (_popupHasBeenClosed)
    {
      _popupTimer += Time.deltaTime;
      // The timer only advances while the popup is closed and the game is unpaused, and it resets
      // after each reminder.
      if (_popupTimer > 20f)
      {
        _popupTimer = 0f;
        _popupHasBeenClosed = false;
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("8-FreezeToken", PopupClosed);
      }
    }
  }
}
