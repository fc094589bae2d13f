/*
 * Teaches taking the top card of the draw pile: it enables the top-card button, shows a popup and
 * points an arrow at that button. HUD and deck manager events drive the step. Entering selection
 * mode swaps the arrow for an optional card-change feedback object, and leaving it swaps them
 * back. OnTopCardToHand ends the step by unsubscribing both handlers, stopping both feedbacks,
 * destroying the instance and calling the end callback. While active and unpaused, Update reshows
 * the same popup once more than 10 seconds pass after each close.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorielDrawPileUse : AbstractTuto
{
    private TutoEnded _endCallback;
    [SerializeField]
    private ArrowEffectData _arrowEffect;
    [SerializeField]
    private Transform _cardChangeFeedbackPrefab;

     /// <summary>
     /// Created only when a prefab is assigned; each method that touches it checks for null, so the
     /// step also runs without it.
     /// </summary>
     private Transform _cardChangeFeedbackInstance;

     private bool _inTuto;
     private bool _popupHasBeenClosed;
     private float _popupTimer;

    public override void Init()
    {
    }

    public override void StartTuto(TutoEnded callback)
    {
        _endCallback = callback;

        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("9-DrawPileUse", PopupClosed);
        CavemenSingleton.HUDInGameController._topCardButton.Enabled = true;
        _arrowEffect.Target = CavemenSingleton.HUDInGameController._topCardButton.transform;

        CavemenSingleton.HUDInGameController.OnSelectionModeChange += SelectionModeChange;
        CavemenSingleton.DeckManager.OnTopCardToHand += CardChanged;
        if (_cardChangeFeedbackPrefab != null)
        {
            _cardChangeFeedbackInstance = Instantiate(_cardChangeFeedbackPrefab) as Transform;
            // Placed under the HUD panel at its local origin with unit scale, then hidden by
            // StopCardChangeFeedback until selection mode starts.
            _cardChangeFeedbackInstance.parent = CavemenSingleton.HUDInGameController.HUDInGamePanel.transform;
            _cardChangeFeedbackInstance.transform.localPosition = Vector3.zero;
            _cardChangeFeedbackInstance.transform.localScale = new Vector3(1, 1, 1);
        }

        StopCardChangeFeedback();
        StartTopCardFeedback();

        // Until this is true, Update ignores the popup-closed flag.
        _inTuto = true;
    }

    private void StartTopCardFeedback()
    {
        List<ArrowEffectData> arrows = new List<ArrowEffectData>();
        arrows.Add(_arrowEffect);

        CavemenSingleton.FeedbackArrowManager.StartEffect("DrawPilePileUse", arrows);
    }

    private void StopTopCardFeedback()
    {
        CavemenSingleton.FeedbackArrowManager.StopEffect("DrawPilePileUse");
    }

    private void StartCardChangeFeedback()
    {
        if (_cardChangeFeedbackInstance != null)
            _cardChangeFeedbackInstance.gameObject.SetActive(true);
    }

    private void StopCardChangeFeedback()
    {
        if (_cardChangeFeedbackInstance != null)
            _cardChangeFeedbackInstance.gameObject.SetActive(false);
    }

    /// <summary>
    /// The arrow and the card-change feedback are toggled in opposite directions, so only one of
    /// them is shown at a time.
    /// </summary>
    public void SelectionModeChange(bool inSelection)
    {
        if (inSelection)
        {
            StopTopCardFeedback();
            StartCardChangeFeedback();
        }
        else
        {
            StartTopCardFeedback();
            StopCardChangeFeedback();
        }
    }

    public void CardChanged()
    {
        CavemenSingleton.HUDInGameController.OnSelectionModeChange -= SelectionModeChange;
        CavemenSingleton.DeckManager.OnTopCardToHand -= CardChanged;

        StopTopCardFeedback();
        StopCardChangeFeedback();

        if (_cardChangeFeedbackInstance != null)
            Destroy(_cardChangeFeedbackInstance.gameObject); 

        if (_endCallback != null)
        {
            _endCallback(this);
        }

        // Cleared after the callback so reminders stop; a popup that is still open only sets a
        // flag that Update then ignores.
        _inTuto = false;
    }

    public override void PopupClosed()
    {
        _popupHasBeenClosed = true;
    }

    private void Update()
    {
        if (CavemenSingleton.InGameFlow.Paused || !_inTuto)
        {
            return;
        }

        if (_popupHasBeenClosed)
        {
            _popupTimer += Time.deltaTime;

            if (_popupTimer > 10)
            {
                _popupTimer = 0;
                _popupHasBeenClosed = false;
                // Same key as the opening popup; passing PopupClosed again restarts the 10-second
                // cycle after this popup closes.
                CavemenSingleton.TutorielPopupManager.ShowPopupTuto("9-DrawPileUse", PopupClosed);
            }
        }
    }
}
