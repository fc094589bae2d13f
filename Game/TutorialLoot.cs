/*
 * Init watches the power card controller's dropped event and installs ItemLooted as the override
 * loot method. The first drop stores the card's transform, turns override looting on and moves the
 * camera in front of the card; StartTuto only records the callback. Each camera arrival shows the
 * popup, and the first arrival also starts the arrow and enables looting. Looting the card removes
 * the override, lets loot disappear, adds the card to the deck and reports completion. While the
 * tutorial is active, the camera is aimed back at the card 20 unpaused seconds after a popup
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialLoot : AbstractTuto
{
  [SerializeField] ArrowEffectData              _arrowEffect;
  
  private AbstractTuto.TutoEnded  _endCallback;
  private bool                    _tutoStarted;
    
  // this allows us not to display popups in lost the nice view over all enemies
  // if _firstPopupDisplay == false, then _inTuto & _popupTimer is used to avoid 
  // missing popups if player looks back from other enemies
  private bool                    _firstPopupDisplay = true;

  private bool                    _inTuto = false;

  private bool                    _popupHasBeenClosed;
  private float                   _popupTimer = 0f;

	public override void Init()
  {
    LootablePowerCardController.OnDroppedEvent += ItemHasBeenDropped;
    LootablePowerCardController.OverridedLootMethod = ItemLooted;
  }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;
    _tutoStarted = true;
  }

  public override void PopupClosed()
  { 
    _popupHasBeenClosed = true;
  }

  void CameraMoveEnded()
  { 
    InitTutoRequirements();
  }

  void InitTutoRequirements()
  {
    if (_firstPopupDisplay)
    {
      ManageArrows();
      EnableDisableGesturesAndFeatures();
      _firstPopupDisplay = false;
    }
    
    _inTuto = true;
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("12-Loot", PopupClosed);
  }

  void ManageArrows()
  { 
    _arrowEffect.Target = _lootTransform;

    List <ArrowEffectData>   effectList = new List<ArrowEffectData>();
    effectList.Add(_arrowEffect);
    CavemenSingleton.FeedbackArrowManager.StartEffect("TutorialLoot", effectList);
  }

  void EnableDisableGesturesAndFeatures()
  {        
    InGameInputController.CanLootItem = true;
  }
 
  Transform   _lootTransform;
  public void ItemHasBeenDropped(LootablePowerCardController go)
  {
    _lootTransform = go.transform;
    Vector3 pos = go.GetPosition();    
    // Example: a card at (2, 0, 10) gives a camera aim point of (2, 0, 3), 7 units back on z.
    CavemenSingleton.CameraControllerInstance.AimPoint(new Vector3(pos.x, pos.y, pos.z - 7f), CameraMoveEnded);

    LootablePowerCardController.OnDroppedEvent -= ItemHasBeenDropped;
    LootablePowerCardController.OverrideLootMethod = true;  
  }

  public void ItemLooted(LootItem card)
  {
    LootablePowerCardController.OverrideLootMethod = false;
    LootablePowerCardController.OverridedLootMethod = null;
    LootableItemController<PowerCard>.LootCanDisappear = true;

    List <LootItem>   cardDeck = new List<LootItem>(1);
    cardDeck.Add(card);
    CavemenSingleton.DeckManager.AddCardsToDeckAndFillHand(cardDeck);

    if (_endCallback != null)
    {
      CavemenSingleton.FeedbackArrowManager.StopEffect("TutorialLoot");
      _endCallback(this);
    }

    _inTuto = false;
  }

  void Update()
  {
    if (CavemenSingleton.InGameFlow.Paused || !_inTuto)
      return;

    if (_popupHasBeenClosed)
    {
      _popupTimer += Time.deltaTime;
      if (_popupTimer > 20f)
      {
        _popupTimer = 0f;
        _popupHasBeenClosed = false;
        // Repeating the camera move runs CameraMoveEnded again, which shows the popup once more.
        // It skips the arrow and input setup because _firstPopupDisplay is now false.
        CavemenSingleton.CameraControllerInstance.AimPoint(new Vector3(_lootTransform.position.x, _lootTransform.position.y, _lootTransform.position.z - 7f), CameraMoveEnded);
      }
    }
  }
}
