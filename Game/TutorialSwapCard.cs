/*
 * Runs a tutorial step that points an arrow at the second power card view, disables the top-card
 * button, shows a popup and waits for the deck manager to report a selection of card index 1 or 2.
 * StartTuto sets up the arrow, the NewCardSelected subscription and the popup. CardSelected undoes
 * the subscription and the arrow, then reports completion through the stored callback. While the
 * step is active and the game is not paused, Update shows a reminder popup each time more than 20
 * seconds pass after a popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialSwapCard : AbstractTuto
{
    [SerializeField]
    private ArrowEffectData _arrowEffect;

    private TutoEnded _endCallback;

    /// <summary>
    /// Set by PopupClosed and cleared when a reminder is shown, so the timer only counts between a
    /// popup closing and the next reminder.
    /// </summary>
    private bool _inTuto;
    private bool _popupHasBeenClosed;
    private float _popupTimer;

    public override void Init()
    {
    }

    public override void StartTuto(TutoEnded callback)
    {
        _inTuto = true;
        _endCallback = callback;

        ManageArrows();
        ManageSelection();
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("7-SwapCard", PopupClosed);
    }

    public override void PopupClosed()
    {
        _popupHasBeenClosed = true;
    }

    private void ManageArrows()
    {
        // The serialized arrow data is reused with only its Target replaced by the power card view
        // at index 1.
        _arrowEffect.Target = CavemenSingleton.HUDInGameController._powerCardViews[1].transform;
        List<ArrowEffectData> arrows = new List<ArrowEffectData>();
        arrows.Add(_arrowEffect);

        CavemenSingleton.FeedbackArrowManager.StartEffect("TutorialSwapCard", arrows);
    }

    private void ManageSelection()
    {
        CavemenSingleton.DeckManager.NewCardSelected += CardSelected;
        // This class never re-enables the button; TutorielDrawPileUse sets it back to true in its
        // StartTuto.
        CavemenSingleton.HUDInGameController._topCardButton.Enabled = false;    
    }

    public void CardSelected(int index)
    {
        // Other indices return early and leave the subscription in place, so the step keeps
        // waiting.
        if (index != 1 && index != 2)
        {
            return;
        }

        // Unsubscribing before the callback means a later selection cannot end the step a second
        // time.
        CavemenSingleton.DeckManager.NewCardSelected -= CardSelected;

        CavemenSingleton.FeedbackArrowManager.StopEffect("TutorialSwapCard");

        if (_endCallback != null)
        {
            _endCallback(this);
        }

        _inTuto = false;        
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

            if (_popupTimer > 20)
            {
                _popupTimer = 0;
                _popupHasBeenClosed = false;               
                // Uses a different popup key from the opening popup, and passes PopupClosed again
                // so that closing it restarts the 20-second count.
                CavemenSingleton.TutorielPopupManager.ShowPopupTuto("4c-SwapCard", PopupClosed);
            }
        }
    }
}
