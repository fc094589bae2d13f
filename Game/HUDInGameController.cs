/*
 * Drives the in-game card HUD: one top card drawn from the pile, and a hand of four slots.
 * TopCardButtonPressed fills slots 0 to 2 with power cards and slot 3 with a passive card. Start
 * registers the component in CavemenSingleton, builds the views from the DeckManager's current
 * hand and top card, and subscribes handlers to deck, mission, wave and power events; OnDestroy
 * removes those handlers. Each deck event animates a view out through HUDInGameCardEffectManager,
 * rebinds it to the DeckManager's new controller, animates it back in, and records per-slot
 * animation and effect states. Selection mode stops the DeckManager from changing the top card
 * while the player picks a slot, and a timer in Update ends it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Registers itself as CavemenSingleton.HUDInGameController in Awake and unregisters in OnDestroy,
/// so other objects reach it through that slot.
/// </summary>
public class HUDInGameController : MonoBehaviour
{
    /// <summary>
    /// Its child UILabel carries the regen-life text: PlayTextRegenLife fills it and
    /// EndPlayTextRegenLife empties it when the style animation ends.
    /// </summary>
    [SerializeField] private TextStyleController _textLife;

    #region Properties
    /// <summary>
    /// Raised by the SelectionMode setter with the new value, before the hand effects are switched
    /// on or off.
    /// </summary>
    public event SelectionModeChange OnSelectionModeChange;

    public delegate void SelectionModeChange(bool selected);

    public UIPanel HUDInGamePanel;
    /// <summary>
    /// Bound to CavemenSingleton.Hut in Start, only when assigned.
    /// </summary>
    public HUDLifeController _hutLifeController;

    /// <summary>
    /// At most one of these two top views is active at a time; SetNewTopCard picks it from the
    /// controller's type and hides both for any other controller.
    /// </summary>
    public HUDPowerCardView   _powerControllerTop;
    public HUDPassiveCardView _passiveControllerTop;
    /// <summary>
    /// The draw pile is drawn as up to two face-down cards whose visibility SetCardFaceDownState
    /// sets from the remaining count; the top one is also the start object of the turn-over
    /// animation.
    /// </summary>
    public GameObject         _cardFaceDownTop;
    public UISprite           _cardFaceDownBottom;
    public CardButtonHeap     _topCardButton;
    public UILabel            _cardNumber;

    /// <summary>
    /// Update sets the fill to TopCardTimer / CardOnTopDuration, e.g. a timer of 3 with a duration
    /// of 6 gives 0.5; it is reset to 0 whenever a new top card arrives or one is taken.
    /// </summary>
    [SerializeField]
    private UIFilledSprite _spriteTimerTopCard;

    // UI de résultat de la mission
    //accessor pour permettre de définir quel panneau et visible apres la mission selon le choix du joueur
    public UIPanel _missionSucceeded;
    /// <summary>
    /// The continue, pause and result panels are write-only from outside and serve only as
    /// navigation targets for LaunchContinueScreen and OnPause.
    /// </summary>
    private UIPanel _continueScreen		= null;
    public UIPanel ContinueScreen
    {
      set
      {
        _continueScreen = value; 
      }
    }

    private UIPanel _pauseScreen = null;
    public UIPanel PauseScreen
    {
      set
      {
        _pauseScreen = value; 
      }
    }

    private UIPanel _resultScreen		= null;
    public UIPanel ResultScreen
    {
      set
      {
        _resultScreen = value; 
      }
    }

    /// <summary>
    /// For each slot index 0 to 3 the power view and the passive view are alternatives; Start walks
    /// every entry of these two arrays without a null check, so all of them must be assigned.
    /// </summary>
    public HUDPowerCardView[]  _powerCardViews = new HUDPowerCardView[4];
    public HUDPassiveCardView[]  _passiveViews = new HUDPassiveCardView[4];

    /// <summary>
    /// One button per hand slot; Start gives each its index before calling Init.
    /// </summary>
    public HandButton[]       _handButtons     = new HandButton[4];

    /// <summary>
    /// Captured once in Start; ResetFaceDownCard puts the face-down card back at this local
    /// position after the turn-over animation has moved and scaled it.
    /// </summary>
    private Vector3           _cardFaceDownPosition;
    private Vector3           _topCardPosition;
    /// <summary>
    /// Seconds that selection mode stays open: Update adds Time.deltaTime to
    /// _currentTimeAnimationBump and leaves selection mode once it reaches this value, so the
    /// default of 2 is about 120 frames at 60 fps.
    /// </summary>
    [SerializeField] private float _timeAnimationBump = 2.0f;
    private float             _currentTimeAnimationBump = 0;

    /// <summary>
    /// Set by SetNewTopCard and cleared by ResetCurrentTopCardController after a disappear
    /// animation; while null there is no top object to animate and TopCardButtonPressed only logs
    /// an error.
    /// </summary>
    private LootItemController      _currentTopCardController;
    public LootItemController CurrentTopCard
    {
        get { return _currentTopCardController; }
    }

    private List<LootItem>        _playerHand;
    /// <summary>
    /// Number of power slots; the selection, bump and empty-socket loops stop here, so slot 3 never
    /// takes part in them.
    /// </summary>
    private int			          _nbPowerCards								= 3 ;

    #region SOUND_ITEMS
    [SerializeField] private SimpleFx _drawPileNewCard;
    [SerializeField] private SimpleFx _globalPowerReady;
    [SerializeField] private SimpleFx _selectCard;
    [SerializeField] private SimpleFx _soundCardDiscard;
    #endregion

    /// <summary>
    /// Animation phase of a card view, kept per hand slot in _cardsAnimState and for the top card
    /// in _topCardAnimState.
    /// </summary>
    private enum CardAnimationState
    {
        Idle,
        Disappearing,
        Appearing,
        TopCardChangedEffect
    }

    /// <summary>
    /// The deck event that started a view's current animation; MakeCardDisappear reads it to detect
    /// a consume that arrives while a top-card-to-hand animation is still running.
    /// </summary>
    private enum EffectState
    {
        Idle,
        CardConsumed,
        TopCardToHand,
        TopCardChanged,
        LootEffect,
        NewCardToHand
    }

    /// <summary>
    /// When false, the Make...FromGameObject helpers skip the effect manager and run their callback
    /// at once, so the state changes still happen in the same order without animation.
    /// </summary>
    private bool _animationEnabled = true;
    public Boolean AnimationEnabled
    {
        get
        {
            return _animationEnabled;
        }
        set
        {
            _animationEnabled = value;
        }
    }
    /// <summary>
    /// Indexed like _handButtons, 0 to 3.
    /// </summary>
    private CardAnimationState[] _cardsAnimState = new CardAnimationState[4];
    private EffectState[]        _cardsEffectState =new EffectState[4];

    /// <summary>
    /// The top card's counterpart of the two per-slot arrays.
    /// </summary>
    private CardAnimationState    _topCardAnimState;
    private EffectState           _topCardEffectState;

    #endregion

    #region Selection Mode
    /// <summary>
    /// Stagger between the bump effects of occupied power slots in ActivateSelectionModeEffect:
    /// with 0.2 and three cards they start at 0, 0.2 and 0.4 seconds.
    /// </summary>
    [SerializeField] private float          _selectionModeDelayBetween = 0.2f;
    [SerializeField] private float          _selectionModeEffectDuration = 0.8f;

    public float SelectionModeDelayBetween
    {
        get
        {
            return _selectionModeDelayBetween;
        }
    }

    public float SelectionModeEffectDuration
    {
        get
        {
            return _selectionModeEffectDuration;
        }
    }
    #endregion

    #region Select Methods
    private bool                    _selectionMode;
    /// <summary>
    /// Every assignment runs all side effects, even when the value does not change. Leaving the
    /// mode resets the bump timer. Entering the mode plays the hand effects and sets
    /// DeckManager.UpdateTopCard to false, so the top card stays while the player chooses; leaving
    /// it undoes both.
    /// </summary>
    public bool SelectionMode
    {
        get
        {
            return _selectionMode;
        }
        private set
        {
            _selectionMode = value;
            if (!_selectionMode)
            {
                _currentTimeAnimationBump = 0;
            }
            if (OnSelectionModeChange != null)
            {
                OnSelectionModeChange(_selectionMode);
            }
            if (_selectionMode)
            {
                ActivateSelectionModeEffect();
                CavemenSingleton.DeckManager.UpdateTopCard = false;
            }
            else
            {
                DeactivateSelectionModeEffect();
                CavemenSingleton.DeckManager.UpdateTopCard = true;
            }
        }
    }

    /// <summary>
    /// Raised by OnChangeSelection with the power view of the newly selected slot; it is not raised
    /// when that slot holds a passive card or nothing.
    /// </summary>
    public System.Action<HUDPowerCardView> OnChangeSelectionEvent;
    #endregion

    #region VIEW OF CONTROLLER

    #region PUT VIEW CARDS
    public void EnablePowerCardView(HUDPowerCardView cardView)
    {
        cardView.gameObject.SetActive(true);
    }

    /// <summary>
    /// OnDisabled is called while the object is still active, before it is hidden.
    /// </summary>
    public void DisablePowerCardView(HUDPowerCardView view)
    {
        view.OnDisabled();
        view.gameObject.SetActive(false);
    }

    public void EnablePassiveCardView(HUDPassiveCardView view)
    {
        view.gameObject.SetActive(true);
    }

    public void DisablePassiveCardView(HUDPassiveCardView view)
    {
        view.gameObject.SetActive(false);
    }

    public void EnableTopCardFaceDown()
    {

    }

    public void DisableTopCardFaceDown()
    {

    }

    /// <summary>
    /// The draw-pile sound plays on every call, with a warning when unassigned. The controller is
    /// stored even when it is null or of another type, in which case both top views are hidden.
    /// </summary>
    public void SetNewTopCard(LootItemController controller)
    {
        if (controller is PowerController)
        {
            DisablePassiveCardView(_passiveControllerTop);
            EnablePowerCardView(_powerControllerTop);
            SetPowerCardForView(_powerControllerTop, controller as PowerController);
        }
        else if (controller is PassiveCardController)
        {
            DisablePowerCardView(_powerControllerTop);
            EnablePassiveCardView(_passiveControllerTop);
            SetPassiveCardForView(_passiveControllerTop, controller as PassiveCardController);
        }
        else
        {
            DisablePassiveCardView(_passiveControllerTop);
            DisablePowerCardView(_powerControllerTop);
        }

        if (_drawPileNewCard != null)
        {
          _drawPileNewCard.StartFx();
        }
        else
          Debug.LogWarning("Sound _drawPileNewCard is null");

        _currentTopCardController = controller;
    }

    /// <summary>
    /// Unlike SetNewTopCard, a null controller or another type leaves both slot views as they were;
    /// index must be 0 to 3.
    /// </summary>
    public void SetNewHandCard(int index, LootItemController controller)
    {
        if (controller is PowerController)
        {
            DisablePassiveCardView(_passiveViews[index]);
            EnablePowerCardView(_powerCardViews[index]);
            SetPowerCardForView(_powerCardViews[index], controller as PowerController);
        }
        else if (controller is PassiveCardController)
        {
            DisablePowerCardView(_powerCardViews[index]);
            EnablePassiveCardView(_passiveViews[index]);
            SetPassiveCardForView(_passiveViews[index], controller as PassiveCardController);
        }
    }

    /// <summary>
    /// Hides both alternatives of a slot, whichever one was showing.
    /// </summary>
    public void DisableHandCard(int index)
    {
        DisablePassiveCardView(_passiveViews[index]);
        DisablePowerCardView(_powerCardViews[index]);
    }

    public void DisableTopCard()
    {
        DisablePowerCardView(_powerControllerTop);
        DisablePassiveCardView(_passiveControllerTop);

    }
    #endregion
    /// <summary>
    /// The card view must carry a HUDPowerControllerView on the same GameObject; the controller is
    /// bound first, then its card is shown.
    /// </summary>
    public void SetPowerCardForView(HUDPowerCardView cardView, PowerController controller)
    {
        HUDPowerControllerView viewController = cardView.GetComponent<HUDPowerControllerView>();
        viewController.SetController(controller);
        cardView.SetCard(controller.Card);
    }

    /// <summary>
    /// Same contract as SetPowerCardForView, with a HUDPassiveControllerView.
    /// </summary>
    public void SetPassiveCardForView(HUDPassiveCardView cardView, PassiveCardController controller)
    {
        HUDPassiveControllerView viewController = cardView.GetComponent<HUDPassiveControllerView> ();
        viewController.SetController(controller);
        cardView.SetCard(controller.Card);
    }
    #endregion

    #region UI
    /// <summary>
    /// Shows DeckManager.CardRemainingInPile; does nothing when the label is unassigned.
    /// </summary>
    public void UpdateCardsNumber()
    {
        if (_cardNumber == null)
            return;
        int remaining = CavemenSingleton.DeckManager.CardRemainingInPile;
        _cardNumber.text = remaining.ToString();
    }
    #endregion

    #region START HELPERS
    /// <summary>
    /// Registration happens in Awake, so other objects' Start methods can already find this
    /// instance.
    /// </summary>
    void Awake()
    {
        CavemenSingleton.HUDInGameController = this;
    }

    /// <summary>
    /// Order matters here: buttons get their indices first, every slot view is hidden, then only
    /// the slots whose hand controller is non-null are shown, with hand index i mapped to slot i.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < 4; ++i)
        {
            _handButtons[i].HandIndex = i;
            _handButtons[i].Init();
        }
        // Slot 3, the passive slot, starts with its button disabled.
        _handButtons[3].EnableHandButton(false);

        //init panel hand
        foreach (HUDPowerCardView panel in _powerCardViews)
            panel.gameObject.SetActive(false);

        foreach (HUDPassiveCardView panel in _passiveViews)
            panel.gameObject.SetActive(false);

        List<LootItemController> hand = CavemenSingleton.DeckManager.PlayerHandControllers;

        for (int i = 0; i < hand.Count; i++)
        {
            LootItemController controller = hand[i];
            if (controller != null)
            {
                if (controller is PowerController)
                {
                    EnablePowerCardView(_powerCardViews [i]);
                    SetPowerCardForView(_powerCardViews [i], controller as PowerController);
                }
                else if (controller is PassiveCardController)
                {
                    EnablePassiveCardView(_passiveViews[i]);
                    SetPassiveCardForView(_passiveViews [i], controller as PassiveCardController);
                }
            }
        }

        // Positions are read here, before SetNewTopCard and before any animation can move the
        // cards.
        if (_cardFaceDownTop != null)
        {
            _cardFaceDownPosition = _cardFaceDownTop.transform.localPosition;
        }
        if (_powerControllerTop != null)
        {
            _topCardPosition = _powerControllerTop.transform.position;
        }

        // The initial top card is shown without animation, and the pile is then drawn from the
        // current remaining count.
        LootItemController tcController = CavemenSingleton.DeckManager.TopCardController;
        SetNewTopCard(tcController);
        SetCardFaceDownState();

        // Each subscription below has a matching removal in OnDestroy.
        CavemenSingleton.DeckManager.NewCardSelected += OnChangeSelection;
        CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer += TopCardChangedEffect;
        CavemenSingleton.DeckManager.OnCardUnusable += CardConsumedEffect;
        CavemenSingleton.DeckManager.OnTopCardToHand += this.TopCardToHandEffect;
        CavemenSingleton.DeckManager.OnNewCardToHand += NewCardToHandEffect;
        CavemenSingleton.MissionManager.OnMissionSucceeded += this.MissionSucceeded;
        WaveManager.MissionHasFinishedEvent += this.LaunchContinueScreen;
        HUDPowerControllerView.GlobalPowerReady += OnGlobalPowerReady;

        CavemenSingleton.DeckManager.OnCardAdded += CardAddedToDeck;
        CavemenSingleton.DeckManager.OnCardTopHasChangedWithPack += CardAddedFromPackEffect;

        if (_hutLifeController != null)
        {
            _hutLifeController.ChangeHittable(CavemenSingleton.Hut);
        }

        UpdateCardsNumber();
    }

    /// <summary>
    /// DeckManager and MissionManager are checked for null because they may already be gone. The
    /// WaveManager and HUDPowerControllerView events are reached through the type, so they are
    /// removed unconditionally.
    /// </summary>
    void OnDestroy()
    {
        CavemenSingleton.HUDInGameController = null;
        if (CavemenSingleton.DeckManager != null)
        {
            CavemenSingleton.DeckManager.NewCardSelected -= OnChangeSelection;
            CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer -= TopCardChangedEffect;
            CavemenSingleton.DeckManager.OnCardUnusable -= CardConsumedEffect;
            CavemenSingleton.DeckManager.OnTopCardToHand -= this.TopCardToHandEffect;
            CavemenSingleton.DeckManager.OnNewCardToHand -= NewCardToHandEffect;
        }

        if (CavemenSingleton.MissionManager != null)
        {
            CavemenSingleton.MissionManager.OnMissionSucceeded -= this.MissionSucceeded;
        }

        WaveManager.MissionHasFinishedEvent                   -= this.LaunchContinueScreen;
        HUDPowerControllerView.GlobalPowerReady               -= OnGlobalPowerReady;

        if (CavemenSingleton.DeckManager != null)
        {
            CavemenSingleton.DeckManager.OnCardAdded            -= CardAddedToDeck;
            CavemenSingleton.DeckManager.OnCardTopHasChangedWithPack -= CardAddedFromPackEffect;
        }
    }
    #endregion

    /// <summary>
    /// Resets the bump timer and unselects the top-card button, then leaves selection mode; the
    /// setter resets the timer again and, through DeactivateSelectionModeEffect, calls
    /// OnUnSelection a second time.
    /// </summary>
    public void HeapButtonUnSelected()
    {
        _currentTimeAnimationBump = 0;
        _topCardButton.OnUnSelection();
        SelectionMode = false;
    }

    /// <summary>
    /// Does nothing outside InGame. In selection mode it advances the timer and ends the mode
    /// automatically once the timer is reached, and it lets each power-slot button update its
    /// selection visuals every frame.
    /// </summary>
    void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame)
            return;
        
        if (SelectionMode)
        {
            if (_currentTimeAnimationBump < _timeAnimationBump)
            {
                _currentTimeAnimationBump += Time.deltaTime;
            }
            else
            {
                HeapButtonUnSelected();
            }

            for (int i = 0; i < _nbPowerCards; i++)
            {
                HandButton handButton = _handButtons[i];
                if (handButton != null)
                {
                    handButton.UpdateSelectionMode();
                }
            }
        }

		// Runs every in-game frame, in or out of selection mode.
		_spriteTimerTopCard.fillAmount = CavemenSingleton.DeckManager.TopCardTimer / CavemenSingleton.DeckManager.CardOnTopDuration;
    }

    /// <summary>
    /// Returns the top view matching the controller's type; for null or any other type it returns
    /// null, which callers treat as nothing to animate.
    /// </summary>
    private GameObject GetGameObjectFromController(LootItemController controller)
    {
        GameObject go = null;
        if (controller is PowerController)
        {
            go = _powerControllerTop.gameObject;

        }else if (controller is PassiveCardController)
        {
            go = _passiveControllerTop.gameObject;
        }
        return go;
    }

    /// <summary>
    /// Returns the active view of the slot, checking the power view first. isPower becomes false
    /// only when the passive view is found; it stays true when neither is active and null is
    /// returned.
    /// </summary>
    private GameObject GetGameObjectFromIndex(int index, ref bool isPower)
    {
        GameObject go = null;
        isPower = true;
        if (_powerCardViews[index].gameObject.activeSelf)
        {
            go = _powerCardViews[index].gameObject;
        }
        else if (_passiveViews [index].gameObject.activeSelf)
        {
            go = _passiveViews [index].gameObject;
            isPower = false;
        }
        return go;
    }

    /// <summary>
    /// The callback runs exactly once: after the disappear animation, or at once when animations
    /// are off or the object is null.
    /// </summary>
    public void MakeCardDisappearFromGameObject(GameObject objToDis, System.Action callback)
    {
        if (AnimationEnabled && objToDis != null)
        {
            CavemenSingleton.HUDInGameCardEffectManager.MakeCardDisappear(objToDis, (GameObject obj) => {
                if (callback != null)
                {
                    callback();
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Appearing counterpart of MakeCardDisappearFromGameObject, with the same single-callback
    /// rule.
    /// </summary>
    public void MakeCardAppearFromGameObject(GameObject objToApp, System.Action callback)
    {
        if (AnimationEnabled && objToApp != null)
        {
            CavemenSingleton.HUDInGameCardEffectManager.MakeCardAppear(objToApp, (GameObject obj) => {

                if (callback != null)
                {
                    callback();
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// When a top object exists, the controller is cleared once the animation ends, before
    /// endCallback runs. Without an object, endCallback runs at once, and the controller is cleared
    /// only if there is no callback; TopCardChangedAndTurnOver then replaces it anyway.
    /// </summary>
    private void MakeTopCardDisappear(EffectState effect, System.Action endCallback)
    {
        GameObject go = GetGameObjectFromController(_currentTopCardController);
        if (go != null)
        {
            System.Action tmpCallBack = () =>
            {
                ResetCurrentTopCardController();
                if (endCallback != null)
                {
                    endCallback();
                }
            };
            MakeCardDisappearFromGameObject(go, tmpCallBack);
            _topCardEffectState = effect;
            _topCardAnimState = CardAnimationState.Disappearing;
        }
        else
        {
            if (endCallback != null)
            {
                endCallback();
            }
            else
            {
                ResetCurrentTopCardController();
            }
        }
    }

    private void ResetCurrentTopCardController()
    {
        _currentTopCardController = null;
    }

    /// <summary>
    /// Unlike MakeTopCardDisappear, this never clears the controller; with no top object,
    /// endCallback runs at once.
    /// </summary>
    private void MakeTopCardAppear(EffectState effect, System.Action endCallback)
    {
        GameObject go = GetGameObjectFromController(_currentTopCardController);
        if (go != null)
        {
            MakeCardAppearFromGameObject(go, endCallback);
            _topCardEffectState = effect;
            _topCardAnimState = CardAnimationState.Appearing;
        }
        else
        {
            if (endCallback != null)
            {
                endCallback();
            }
        }
    }



    /// <summary>
    /// The discard sound plays in every case, including an empty slot. When a consume arrives
    /// during a top-card-to-hand animation, no second animation starts. Instead, the running
    /// transition's callback is replaced so the slot is cleared and then refilled through
    /// TopCardToHandCardDisappeared; the callback passed in is not used.
    /// </summary>
    private void MakeCardDisappear(int index, EffectState effect, System.Action callback)
    {
        bool powerConcerned = true;
        GameObject go = GetGameObjectFromIndex(index, ref powerConcerned);
        if (go != null)
        {
            EffectState playingEffect = _cardsEffectState[index];
            CardAnimationState animState = _cardsAnimState[index];
            // True whenever a consume arrives while the slot's recorded effect is TopCardToHand,
            // whatever its animation phase.
            if (animState == CardAnimationState.Disappearing && effect == EffectState.CardConsumed && playingEffect == EffectState.TopCardToHand ||
                effect == EffectState.CardConsumed && playingEffect == EffectState.TopCardToHand)
            {
                //end the animation and play CB manualy
                System.Action tmpEndCallBack = () =>
                    {
                        CardConsumedEndAnim(index);
                        TopCardToHandCardDisappeared(index, powerConcerned);
                    };
                CavemenSingleton.HUDInGameCardEffectManager.ChangeCallback(go, (GameObject obj) => {
                    tmpEndCallBack();
                });
            }
            else
            {
                // The state is recorded before the animation call, because with animations off the
                // callback runs inside that call.
                _cardsEffectState[index] = effect;
                _cardsAnimState[index] = CardAnimationState.Disappearing;
                MakeCardDisappearFromGameObject(go, callback);
            }
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
        if (_soundCardDiscard != null)
        {
            _soundCardDiscard.StartFx();
        }
    }

    /// <summary>
    /// Animates whichever view of the slot is already active, so SetNewHandCard must have bound the
    /// slot first.
    /// </summary>
    private void MakeCardAppear(int index, EffectState effect, System.Action callback)
    {
        bool powerConcerned = true;
        GameObject go = GetGameObjectFromIndex(index, ref powerConcerned);
        if (go != null)
        {
            _cardsEffectState[index] = effect;
            _cardsAnimState[index] = CardAnimationState.Appearing;
            MakeCardAppearFromGameObject(go, callback);
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }

    }

    public void LootCardEffect(System.Action endCallback)
    {

    }

    /// <summary>
    /// Both top views are shrunk if they are at full scale. The effect manager then flips from the
    /// face-down card to the active top view over 0.3 seconds, and on completion
    /// TopCardChangedPileToTopCardEnded idles the state and restores the face-down card. With no
    /// top object nothing happens.
    /// </summary>
    private void TurnOverTopCardEffect()
    {
        CheckScaleCardTopForTransition(_powerControllerTop.gameObject);
        CheckScaleCardTopForTransition(_passiveControllerTop.gameObject);
        GameObject go = GetGameObjectFromController(_currentTopCardController);
        if (go != null)
        {
            _topCardAnimState = CardAnimationState.TopCardChangedEffect;
            _topCardEffectState = EffectState.TopCardChanged;

            CavemenSingleton.HUDInGameCardEffectManager.TurnOverEffect(_cardFaceDownTop, go, 0.3f, delegate(GameObject obj) {
                this.TopCardChangedPileToTopCardEnded();
            });
        }
    }

    /// <summary>
    /// Undoes the turn-over's changes to the face-down card and re-evaluates the pile's visibility
    /// for the current count.
    /// </summary>
    private void ResetFaceDownCard()
    {
        if (_cardFaceDownTop == null)
            return;
        _cardFaceDownTop.transform.localScale = Vector3.one;
        _cardFaceDownTop.transform.localPosition = _cardFaceDownPosition;
        SetCardFaceDownState();
    }

    /// <summary>
    /// Two or more cards show both face-down cards, exactly 1 shows only the top one, and 0 hides
    /// both; e.g. remaining 1 hides _cardFaceDownBottom.
    /// </summary>
    private void SetCardFaceDownState()
    {
        int remaining = CavemenSingleton.DeckManager.CardRemainingInPile;
        if (remaining >= 2)
        {
            _cardFaceDownTop.SetActive(true);
            _cardFaceDownBottom.gameObject.SetActive(true);
        }
        else if (remaining == 1)
        {
            _cardFaceDownTop.SetActive(true);
            _cardFaceDownBottom.gameObject.SetActive(false);
        }
        else // == 0
        {
            _cardFaceDownTop.SetActive(false);
            _cardFaceDownBottom.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored when the pile is empty. The old card, if any, disappears first, and only then is the
    /// new controller bound and turned over; without an old card this happens at once.
    /// </summary>
    private void TopCardChangedEffect(bool hasPreviousTC)
    {
        if (CavemenSingleton.DeckManager.CardRemainingInPile == 0)
        {
            return;
        }
        _spriteTimerTopCard.fillAmount = 0f;

        if (hasPreviousTC)
            MakeTopCardDisappear(EffectState.Idle, this.TopCardChangedAndTurnOver);
        else
            TopCardChangedAndTurnOver();
     
    }

    /// <summary>
    /// Reads the top controller fresh from DeckManager, so the view shows the state at the moment
    /// the animation step runs.
    /// </summary>
    void InternalTopCardChanged()
    {
        LootItemController controller = CavemenSingleton.DeckManager.TopCardController;
        SetNewTopCard(controller);
    }

   void TopCardChangedAndTurnOver()
    {
        InternalTopCardChanged();
        TurnOverTopCardEffect();
    }

    /// <summary>
    /// Shrinks the card to near zero only when its scale is exactly one; a card at any other scale
    /// is left unchanged.
    /// </summary>
    void CheckScaleCardTopForTransition(GameObject card)
    {
        // Scale should be Vector3.one for animated clip to be OK
        if (card.transform.localScale == Vector3.one)
            card.transform.localScale = new Vector3(0.001f, 0.001f, 1.0f);
    }

    /// <summary>
    /// Completion of the turn-over started in TurnOverTopCardEffect.
    /// </summary>
    public void TopCardChangedPileToTopCardEnded()
    {
        _topCardAnimState = CardAnimationState.Idle;
        _topCardEffectState = EffectState.Idle;
        ResetFaceDownCard();
    }

    /// <summary>
    /// The slot is hidden and idled only when its disappear animation ends, but SelectNewPower runs
    /// at once, without waiting for it.
    /// </summary>
    public void CardConsumedEffect(int index)
    {
        System.Action endCallback = () =>
        {
            CardConsumedEndAnim(index);
        };
        MakeCardDisappear(index, EffectState.CardConsumed, endCallback);

        SelectNewPower();
    }

    /// <summary>
    /// Selects the first occupied power slot from 0 to 2; when all of them are empty, nothing is
    /// selected.
    /// </summary>
    private void SelectNewPower()
    {
        for (int i = 0; i < _nbPowerCards; ++i)
        {
            if (!_handButtons[i].IsEmptySocket())
            {
                _handButtons [i].NewSelectionCard ();
                break;
            }
        }
    }

    /// <summary>
    /// Hides the slot and returns both of its states to Idle; also used as the end of the
    /// interrupted consume in MakeCardDisappear.
    /// </summary>
    public void CardConsumedEndAnim(int index)
    {
        DisableHandCard(index);
        _cardsAnimState[index] = CardAnimationState.Idle;
        _cardsEffectState[index] = EffectState.Idle;
    }

    /// <summary>
    /// The top-card button stays disabled until TopCardToHandEndEffect or NewTopCardEndEffect
    /// enables it again. The null callback makes MakeTopCardDisappear clear the top controller when
    /// the animation ends.
    /// </summary>
    public void TopCardToHandEffect()
    {
        if (_topCardButton != null)
        {
            _topCardButton.Enabled = false;
        }
        UpdateCardsNumber();
        MakeTopCardDisappear(EffectState.NewCardToHand, null);
    }

    /// <summary>
    /// An occupied slot fades out first and the new card appears afterwards; an empty slot appears
    /// at once. The controller shown is read from DeckManager when the appear step runs, not taken
    /// from item.
    /// </summary>
    public void NewCardToHandEffect(LootItemController item, int ind, bool hadPreviousCard)
    {
        System.Action end = () =>
        {
            NewCardToHandAppear(ind);
        };
        if (hadPreviousCard)
        {
            MakeCardDisappear(ind, EffectState.NewCardToHand, end);
        }
        else
        {
            end();
        }

    }

    private void NewCardToHandAppear(int ind)
    {
        LootItemController controller = CavemenSingleton.DeckManager.PlayerHandControllers[ind];
        SetNewHandCard(ind, controller);
        MakeCardAppear(ind, EffectState.NewCardToHand, null);
    }

    /// <summary>
    /// Both top views are hidden and the top states idled before the slot is rebound to
    /// DeckManager's controller at index and animated in.
    /// </summary>
    public void TopCardToHandCardDisappeared(int index, bool powerConcerned)
    {
        DisableTopCard();
        _topCardAnimState = CardAnimationState.Idle;
        _topCardEffectState = EffectState.Idle;

        LootItemController controller = CavemenSingleton.DeckManager.PlayerHandControllers[index];
        SetNewHandCard(index, controller);
        MakeCardAppear(index, EffectState.TopCardToHand, null);
    }

    /// <summary>
    /// Idles the slot and enables the top-card button again.
    /// </summary>
    public void TopCardToHandEndEffect(int index)
    {
        _cardsAnimState[index] = CardAnimationState.Idle;
        _cardsEffectState[index] = EffectState.Idle;

        if (_topCardButton != null)
        {
            _topCardButton.Enabled = true;
        }
    }

    /// <summary>
    /// A card added to the deck is handled like a loot with no 3D object.
    /// </summary>
    public void CardAddedToDeck()
    {
        CardLootedEffect(null);
    }

    /// <summary>
    /// Leaves selection mode and disables the top-card button. A top card still in transition is
    /// cut short without its callback, the face-down card is reset, and the new top card appears at
    /// once. An idle top card animates out first, then the new one animates in. With no top card,
    /// the new controller is bound and shown directly.
    /// </summary>
    public void CardLootedEffect(GameObject loot3d)
    {
        SelectionMode = false;
        if (_topCardButton != null)
        {
            _topCardButton.Enabled = false;
        }
        System.Action tmpCallBack = () =>
        {
            SetNewTopCardEffect(EffectState.NewCardToHand);
        };
        GameObject go = GetGameObjectFromController(_currentTopCardController);
        if (_currentTopCardController != null)
        {
            if (CavemenSingleton.HUDInGameCardEffectManager.IsInTransition(go))
            {
                CavemenSingleton.HUDInGameCardEffectManager.ForceEndTransitionWithoutCallBack(go);
                ResetFaceDownCard();
                tmpCallBack();
            }
            else
            {
                MakeTopCardDisappear(EffectState.Idle, tmpCallBack);
            }

        }
        else
        {
            InternalTopCardChanged();
            tmpCallBack();
        }
    }

    /// <summary>
    /// A card coming from a pack skips the disappear step and only animates the new top card in.
    /// </summary>
    private void CardAddedFromPackEffect()
    {
        SetNewTopCardEffect(EffectState.CardConsumed);
    }   

    private void CardLootedTopCardFree(GameObject obj)
    {
        _topCardAnimState = CardAnimationState.Idle;
        _topCardEffectState = EffectState.Idle;
    }


    /// <summary>
    /// Binds DeckManager's current top card and animates it in; NewTopCardEndEffect re-enables the
    /// button when it ends. It also refreshes the count and resets the timer fill. state is only
    /// recorded as the top card's effect.
    /// </summary>
    private void SetNewTopCardEffect(EffectState state)
    {
        LootItemController controller = CavemenSingleton.DeckManager.TopCardController;
        SetNewTopCard(controller);
        MakeTopCardAppear(state, NewTopCardEndEffect);
        UpdateCardsNumber();
        _spriteTimerTopCard.fillAmount = 0f;
    }

    private void NewTopCardEndEffect()
    {
        if (_topCardButton != null)
        {
            _topCardButton.Enabled = true;
        }
        _topCardAnimState = CardAnimationState.Idle;
        _topCardEffectState = EffectState.Idle;
    }

    #region Selection Methods

    /// <summary>
    /// Hand entries 0 to 2 must exist. Empty power slots show their empty socket, and occupied ones
    /// bump with a growing delay, so gaps do not add delay.
    /// </summary>
    private void ActivateSelectionModeEffect()
    {
        List<LootItemController> hand = CavemenSingleton.DeckManager.PlayerHandControllers;

        float bump = 0.0f;
        for (int i = 0; i < _nbPowerCards; ++i)
        {
            LootItemController controller = hand[i];
            HandButton handButton = _handButtons[i];

            if (handButton != null)
            {
                if (controller == null)
                {
                    handButton.EnableEmptySocket(true);
                }
                else
                {
                    handButton.PlayBumpEffect(bump);
                    bump += SelectionModeDelayBetween;
                }
            }
        }
    }

    /// <summary>
    /// Clears the selection on the top-card button and on all four hand buttons, including slot 3.
    /// </summary>
    private void DeactivateSelectionModeEffect()
    {
        _topCardButton.OnUnSelection();

        for (int i = 0; i < 4; ++i)
        {
            HandButton handButton = _handButtons[i];
            if (handButton != null)
            {
                handButton.DisableSelectionMode();
            }
        }
    }


    /// <summary>
    /// The select sound plays for any slot, whatever it holds.
    /// </summary>
    public void OnChangeSelection(Int32 position)
    {
        LootItemController controller = CavemenSingleton.DeckManager.PlayerHandControllers[position];
        if (controller is PowerController && OnChangeSelectionEvent != null)
        {
            OnChangeSelectionEvent(_powerCardViews [position]);
        }
        if (_selectCard != null)
        {
            _selectCard.StartFx();
        }
    }

    /// <summary>
    /// A passive top card always goes to slot 3. A power card goes to the first empty power slot,
    /// and only when slots 0 to 2 are all full does the press toggle selection mode so the player
    /// picks a slot to replace. With slots 0 and 1 full and 2 empty, the card goes to slot 2 and
    /// selection mode is not entered.
    /// </summary>
    public void TopCardButtonPressed()
    {
        if (_currentTopCardController != null)
        {
            if (_currentTopCardController is PassiveCardController)
            {
                _handButtons[3].AddNewCard();
                HeapButtonUnSelected();
            }
            else
            {
                bool found = false;
                for (int i = 0; i < _nbPowerCards; ++i)
                {
                    if (_handButtons[i].IsEmptySocket())
                    {
                        found = true;
                        _handButtons[i].AddNewCard();
                        HeapButtonUnSelected();
                        break;
                    }
                }
                if (!found)
                {
                    SelectionMode = !SelectionMode;
                }
            }
        }
        else
        {
            Debug.LogError("[HUDInGameController] no current card top !");
        }
    }

    /// <summary>
    /// Only clears the empty flag of occupied slots; flags of empty slots are left as they are.
    /// PlayerHandControllers must hold at least as many entries as _handButtons.
    /// </summary>
    public void FillEmptySocket()
    {
        for (int i = 0; i < _handButtons.Length; ++i)
        {
            if (CavemenSingleton.DeckManager.PlayerHandControllers[i] != null)
            {
                _handButtons[i].EmptySocket = false;
            }
        }
    }

    /// <summary>
    /// DeckManager moves the top card into the slot and selects it before the slot is idled and the
    /// button re-enabled; leaving selection mode last sets UpdateTopCard back to true.
    /// </summary>
    public void CardHasBeenSelected(int cardIndex)
    {
        _topCardButton.OnUnSelection();
        _spriteTimerTopCard.fillAmount = 0.0f;
        CavemenSingleton.DeckManager.PutTopCardInHand(cardIndex);
        CavemenSingleton.DeckManager.SelectHandCard(cardIndex);
        TopCardToHandEndEffect(cardIndex);
        SelectionMode = false;
    }

    /// <summary>
    /// With animations on, the slot goes to Appearing and a callback sets it back to Idle, then the
    /// method returns early. Otherwise, or for a null controller, the slot is set to Idle at once;
    /// its effect state is not touched.
    /// </summary>
    public void NewCardAddedToHand(int cardIndex)
    {
        LootItemController controller = CavemenSingleton.DeckManager.PlayerHandControllers[cardIndex];
        if (controller is PowerController)
        {
            EnablePowerCardView(_powerCardViews[cardIndex]);
            SetPowerCardForView(this._powerCardViews[cardIndex], controller as PowerController);
            DisablePassiveCardView(_passiveViews[cardIndex]);

            if (AnimationEnabled)
            {
                CavemenSingleton.HUDInGameCardEffectManager.MakeCardAppear(_powerCardViews[cardIndex].gameObject, (GameObject obj) => {
                    _cardsAnimState[cardIndex] = CardAnimationState.Idle;
                });
                _cardsAnimState[cardIndex] = CardAnimationState.Appearing;
                return;
            }
        }
        else if (controller is PassiveCardController)
        {
            DisablePowerCardView(_powerCardViews[cardIndex]);
            EnablePassiveCardView(_passiveViews[cardIndex]);
            SetPassiveCardForView(_passiveViews[cardIndex], controller as PassiveCardController);
            if (AnimationEnabled)
            {
                CavemenSingleton.HUDInGameCardEffectManager.MakeCardAppear(_passiveViews[cardIndex].gameObject, (GameObject obj) => {
                    _cardsAnimState[cardIndex] = CardAnimationState.Idle;
                });
                _cardsAnimState[cardIndex] = CardAnimationState.Appearing;
                return;
            }
        }

        _cardsAnimState[cardIndex] = CardAnimationState.Idle;
    }

    #endregion

    #region GUI SCREENS MANAGMENT

    //Mission Success Panel
    private void MissionSucceeded(string name)
    {
		// The label under the panel gets the mission name as its localisation key, then every
		// TweenPosition on the panel restarts from its start.
		_missionSucceeded.GetComponentInChildren<UILabelValbezo>().KeyLoc = name;
		TweenPosition[] allTween = _missionSucceeded.GetComponents<TweenPosition>();
		foreach(TweenPosition tp in allTween)
		{
			tp.Reset();
			tp.Play(true);
		}
    }

    /// <summary>
    /// Does nothing when _textLife or its child label is missing; otherwise the text stays until
    /// the "StyleLife" style finishes and EndPlayTextRegenLife empties it.
    /// </summary>
    public void PlayTextRegenLife(string text)
    {
        if (_textLife != null)
        {
            if (_textLife.GetComponentInChildren<UILabel>() != null)
            {
                _textLife.GetComponentInChildren<UILabel>().text = text;
                _textLife.LaunchSpecific("StyleLife", EndPlayTextRegenLife);
            }
        }
    }

    private void EndPlayTextRegenLife(GameObject go)
    {
        if (_textLife != null)
        {
            if (_textLife.GetComponentInChildren<UILabel>() != null)
            {
                _textLife.GetComponentInChildren<UILabel>().text = string.Empty; ;
            }
        }
    }

    //win or lost.
    private Boolean _continueEnabled = true;
    /// <summary>
    /// When false, the end of a mission surrenders and goes straight to the result screen instead
    /// of the continue screen; the default is true.
    /// </summary>
    public Boolean ContinueEnabled
    {
      get
      {
        return _continueEnabled;
      }
      set
      {
        _continueEnabled = value;
      }
    }

    /// <summary>
    /// The HUD's parent object is hidden and the viewport switches to menu height before
    /// navigating; the screen chosen depends only on ContinueEnabled.
    /// </summary>
    private void LaunchContinueScreen(Boolean isVictory, WaveManager.EDifficulty difficulty)
    {
        NGUITools.SetActiveSelf(transform.parent.gameObject, false);
		ViewPortManagement.ChangeManualHeightInMenu();
		
        if (!_continueEnabled)
        {
            CavemenSingleton.WaveManagerInstance.SurrenderMission();
            NavigationManager.LaunchSwitchStatic(null, _resultScreen, ETransitionType.None);
        }
        else
        {
          NavigationManager.LaunchSwitchStatic(null, _continueScreen, ETransitionType.None);
        }
    }

    /// <summary>
    /// The game flow is paused before the HUD is hidden and the pause screen is shown.
    /// </summary>
    void OnPause()
    {
        CavemenSingleton.InGameFlow.Pause();
		ViewPortManagement.ChangeManualHeightInMenu();
		
        NGUITools.SetActiveSelf(transform.parent.gameObject, false);

        NavigationManager.LaunchSwitchStatic(null, _pauseScreen, ETransitionType.None);
    }

    #endregion
    
    /// <summary>
    /// Plays the global-power sound, logging a warning when it is unassigned.
    /// </summary>
    private void OnGlobalPowerReady()
    {
      if (_globalPowerReady != null)
      {
        _globalPowerReady.StartFx();
      }
      else
        Debug.LogWarning("Sound _globalPowerReady is null");
    }

    #region WII_U_FEATURES: APPLICATION_PAUSE
    /// <summary>
    /// Opens the pause screen only when the application pauses while the game is not already
    /// paused, so an existing pause is not repeated; resuming is not handled here.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause && !CavemenSingleton.InGameFlow.Paused)
        {
            OnPause();
        }
    }
    #endregion
}
