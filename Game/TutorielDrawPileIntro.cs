/*
 * Shows the draw-pile introduction popup in tutorial mode, with an arrow pointing at the HUD's
 * card-number element. Closing the popup leaves tutorial mode, reports completion through the
 * stored callback and only then stops the arrow, so the callback runs while the arrow effect is
 * still active.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorielDrawPileIntro : AbstractTuto
{
    private TutoEnded _endCallback;
    [SerializeField]
    private ArrowEffectData _arrowEffect;

    public override void Init()
    {
    }

    public override void StartTuto(TutoEnded callback)
    {
        _endCallback = callback;

        CavemenSingleton.InGameFlow.StartTuto();
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("8-DrawPileIntro", PopupClosed);
        _arrowEffect.Target = CavemenSingleton.HUDInGameController._cardNumber.transform;
        List<ArrowEffectData> arrows = new List<ArrowEffectData>();
        arrows.Add(_arrowEffect);
        CavemenSingleton.FeedbackArrowManager.StartEffect("DrawPileIntro", arrows);
    }

    public override void PopupClosed()
    {
        CavemenSingleton.InGameFlow.StopTuto();
        if (_endCallback != null)
        {
            _endCallback(this);
        }
        
        CavemenSingleton.FeedbackArrowManager.StopEffect("DrawPileIntro");
    }
}
