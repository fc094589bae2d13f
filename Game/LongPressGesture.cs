/*
 * Turns a held press on the weapon input into a projectile rain whose area grows while the press
 * is held. Begin checks the deck, the touched cell and the cursor, then switches to loading and
 * starts LongPressFeedback. While loading or loaded, Update grows the radius and advances the
 * step. finishLoading marks the gesture loaded, and end launches StartRain with the radius and a
 * bullet count chosen by step. New presses are then refused until the rain manager reports the
 * end. Moving too far, cancelling or failing a check stops the gesture.
 */
using UnityEngine;

[RequireComponent(typeof(LongPressFeedback))]

public class LongPressGesture : Gesture
{
    public enum LongPressState
    {
        E_LOADING,
        E_LOADED,
        E_FINISHED,
        E_STOPPED
    }
	/// <summary>
	/// Static, so it is shared by every instance; while false, every new press fails in
	/// OnGestureBegin.
	/// </summary>
	private static bool _longPressEnabled = true;
    [SerializeField]
    private float GestureMoveCircleRadiusLimit = 20f;
    [SerializeField]
    private int MaxNbStep = 3;

    /// <summary>
    /// Growth speed per step, read at _currentStep each frame and at index 1 in OnGestureBegin.
    /// </summary>
    [SerializeField]
    private float[] CircleRadiusIncreasingSpeed = new float[4];
    private float _longPressAreaRadius;
    private int _currentStep = 0;
    private Vector2 _gesturePosition;
    /// <summary>
    /// False from a launched rain until OnRainEnd, and while false OnGestureBegin refuses new
    /// presses.
    /// </summary>
    private bool _lastOneHasEnded = true;


    [SerializeField]
    private float _durationRain = 3f;
    /// <summary>
    /// Read at _currentStep - 2, so steps 2, 3 and 4 use entries 0, 1 and 2.
    /// </summary>
    [SerializeField]
    private int[] _nbBulletRain = new int[3];
    private LongPressState _state = LongPressState.E_STOPPED;
    private LongPressFeedback _feedback;
    /// <summary>
    /// The radius must pass the next whole step plus 0.3 before the step advances.
    /// </summary>
    private float _margeToDetect = 0.3f;
	
	bool _registeredOnExitScene;
	
	#region Unity API
	
    void OnDestroy()
    {
		if (_registeredOnExitScene)
		{
			OnStartExitScene ();
		}
    }
	
    void Start ()
    {
        Init();
		_feedback = GetComponent<LongPressFeedback>();
        _feedback.CurrentStep = _currentStep;
        _feedback.MaxNbStep = MaxNbStep;
		_registeredOnExitScene = true;
        CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.begin += OnGestureBegin;
        CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.move += OnGestureMove;
        CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.cancel += OnGestureCancel;
        CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.finishLoading += OnGestureFinishedLoading;
        CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.end += OnGestureEnd;
    }
	
	#endregion

    void OnStartExitScene()
    {
		_registeredOnExitScene = false;
		
		if(CavemenSingleton.InGameInputController != null)
		{
			CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.begin -= OnGestureBegin;
			CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.move -= OnGestureMove;
			CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.cancel -= OnGestureCancel;
			CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.finishLoading -= OnGestureFinishedLoading;
			CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.end -= OnGestureEnd;
		}

        if (!_lastOneHasEnded && CavemenSingleton.ProjectilesRainManager != null)
            CavemenSingleton.ProjectilesRainManager.RainHasEnded -= OnRainEnd;
    }

    void Update()
    {
        switch (_state)
        {
            case LongPressState.E_LOADING:
                IncreaseArea();
                break;
            case LongPressState.E_LOADED:
                // Once loaded, the area keeps growing until the step reaches MaxNbStep.
                if (_currentStep < MaxNbStep)
                    IncreaseArea();
                break;
        }
    }

    /// <summary>
    /// Keeps the feedback's state in step with the gesture's own.
    /// </summary>
    void SetState(LongPressState state)
    {
        _state = state;
        _feedback.State = state;
    }

    void IncreaseArea()
    {
        // For example, at step 0 with a speed of 2 the radius grows 2 per second; when it reaches
        // 1.3 the step becomes (int)1.3 = 1. A long frame can skip steps, since the step is the
        // truncated radius, and the feedback only follows steps up to MaxNbStep.
        _longPressAreaRadius += CircleRadiusIncreasingSpeed[_currentStep] * Time.deltaTime;
        if (_longPressAreaRadius >= _currentStep + 1 + _margeToDetect)
        {
            _currentStep = (int)_longPressAreaRadius;
            if (_currentStep <= MaxNbStep)
                _feedback.CurrentStep = _currentStep;
        }
        _feedback.EffectRadius = _longPressAreaRadius;
    }


	#region Public API
	#region accessors/mutators 
	public static bool LongPressEnabled
	{
		get
		{
			return LongPressGesture._longPressEnabled;
		}
		set
		{
			LongPressGesture._longPressEnabled = value;
		}
	}
	#endregion
	#endregion
	
    protected override void Reset()
    {
        // Clears state, radius and step before the base gesture reset.
        SetState (LongPressState.E_STOPPED);
        _longPressAreaRadius = 0;
        _currentStep = 0;
        base.Reset();
    }

    float OnGestureBegin()
    {
        if (_deck.GetSelectedPower() == null)
        {
            SetState(LongPressState.E_STOPPED);
            GestureFailure();
            return 0f;
        }

        // Fails when long press is disabled, nothing is selected, the press is off the grid, the
        // previous rain is still running, or the cursor is over the HUD.
        if (!LongPressEnabled || !_deck.IsSomethingSelected() || _deck.GetSelectedPower().GetTouchedCell(GetCurrentGesturePosition()) == null || !_lastOneHasEnded || InGameCursor.Instance.IsOnHud)
        {
            SetState(LongPressState.E_STOPPED);
            GestureFailure();
            return 0f;
        }

        // Captured before Reset, and used later as both the move-limit reference and the rain
        // center.
        _gesturePosition = GetCurrentGesturePosition();
        Reset();
        SetState(LongPressState.E_LOADING);
        _feedback.StartFeedback(_deck.GetSelectedPower(), _gesturePosition);
        // Hands the input controller the step 1 speed divided by 1.3; a speed of 2 gives about
        // 1.54.
        return CircleRadiusIncreasingSpeed[1] / (1 + _margeToDetect);
    }

    void OnGestureMove()
    {
		if (IsGestureFailed)
			return;
        Vector2 currentGesturePosition = GetCurrentGesturePosition();
        float vectorMagnitude = (currentGesturePosition - _gesturePosition).magnitude;

        // The limit is 20 by default, in the same units as the gesture positions.
        if (vectorMagnitude > GestureMoveCircleRadiusLimit)
        {
            SetState(LongPressState.E_STOPPED);
            GestureFailure();
        }
    }

    void OnGestureCancel()
    {
        SetState(LongPressState.E_STOPPED);
        GestureFailure();
        Debug.Log("Long press canceled");
    }

    void OnGestureFinishedLoading()
    {
		if (IsGestureFailed)
			return;
        SetState(LongPressState.E_LOADED);
        Debug.Log("Long press finished loading");
    }

    void OnGestureEnd()
    {
		// A release while still loading is ignored here, so no rain is launched, although
		// LongPressFeedback still reacts to the same end event.
		if (IsGestureFailed || _state == LongPressState.E_LOADING)
			return;
        // Stays true only when no power is selected, so new presses remain possible when no rain
        // was started.
        _lastOneHasEnded = _deck.GetSelectedPower() == null;
        SetState(LongPressState.E_FINISHED);
        if (_deck.GetSelectedPower() != null)
        {
            _deck.GetSelectedPower().StartRain(LinkedPowerType, _gesturePosition, _longPressAreaRadius, _durationRain, _nbBulletRain[_currentStep - 2]);
            CavemenSingleton.ProjectilesRainManager.RainHasEnded += OnRainEnd;
        }
        Debug.Log("Long press finished " + _currentStep);
    }

    void OnRainEnd(PowerController.EPowerType type)
    {
        // Unsubscribes at once, so each launched rain re-enables presses once.
        CavemenSingleton.ProjectilesRainManager.RainHasEnded -= OnRainEnd;
        _lastOneHasEnded = true;
    }
}
