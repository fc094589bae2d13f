/*
 * Opens the tutorial by disabling gestures, discarding the hand, clearing the player card
 * database, stopping waves, making the hut immune to damage and entering tutorial mode, then
 * aiming the camera at a configured point. When the camera arrives, two arrows are placed on the
 * hut and the welcome popup is shown. Closing the popup removes the arrows, leaves tutorial mode
 * and reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialWelcome : AbstractTuto
{
    [SerializeField]
    private ArrowEffectData _arrowEffectRight;
    /// <summary>
    /// Not serialized; ManageArrows builds it at runtime as a mirror of _arrowEffectRight.
    /// </summary>
    private ArrowEffectData _arrowEffectLeft;

    private TutoEnded _endCallback;

    [SerializeField]
    private Transform _aimedCameraPoint;

    public override void Init()
    {
    }

    public override void StartTuto(TutoEnded callback)
    {
        InitializeTutorialGameState();

        _endCallback = callback;
        CavemenSingleton.CameraControllerInstance.AimTransform(_aimedCameraPoint, CameraMoveEnded);
        CavemenSingleton.InGameFlow.StartTuto();
        // This class never turns hut damage back on.
        CavemenSingleton.Hut.takesDamage = false;
    }

    public void CameraMoveEnded()
    {
        ManageArrows();
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("1a-Welcome", PopupClosed);
    }

    public override void PopupClosed()
    {        
        CavemenSingleton.FeedbackArrowManager.StopEffect("HutFeedback");
        CavemenSingleton.InGameFlow.StopTuto();
        if (_endCallback != null)
        {
            _endCallback(this);
        }
    }

    private void ManageArrows() 
    {
        _arrowEffectLeft = new ArrowEffectData();
        // Negating the right arrow's Offset mirrors it onto the other side, while the target
        // offset and size are copied unchanged.
        _arrowEffectLeft.Offset = -_arrowEffectRight.Offset;
        _arrowEffectLeft.OffsetTarget = _arrowEffectRight.OffsetTarget;
        _arrowEffectLeft.Size= _arrowEffectRight.Size;
        _arrowEffectLeft.Target = CavemenSingleton.Hut.transform;
        _arrowEffectRight.Target = CavemenSingleton.Hut.transform;
        List<ArrowEffectData> arrows = new List<ArrowEffectData>();
        arrows.Add(_arrowEffectLeft);
        arrows.Add(_arrowEffectRight);

        CavemenSingleton.FeedbackArrowManager.StartEffect("HutFeedback", arrows);
    }

    private void InitializeTutorialGameState()
    {
        LongPressGesture.LongPressEnabled = false;
        TapGesture.TapGestureEnabled = false;
        DoubleSlideDownGesture.DoubleSlideDownEnabled = false;
        CavemenSingleton.DeckManager.DiscardAllCards();
        CavemenSingleton.PlayerCardManager.CleanCardDatabase();
        CavemenSingleton.WaveManagerInstance.WaveManagerRunning = false;
    }
}
