/*
 * Recognises a downward swipe made while a deck power is selected and turns it into a global
 * projectile rain. Start caches the deck and subscribes four handlers to the input controller's
 * double-slide events, and OnDestroy removes them. Begin checks the static enable switch and the
 * deck selection, then records the start point. Each move must not rise in screen y and adds its
 * point to a running sum. End checks length and angle and, if both pass, starts the selected
 * power's rain at the average of the move points.
 */
using UnityEngine;

public class DoubleSlideDownGesture : Gesture
{
	[SerializeField] private float GestureLibertyAngleFromYAxis = 45.0f;			// In degree
	[SerializeField] private float MinimumGestureLength = 50.0f;					// In pixels
	private bool _waitForDisapear;
	private float _timeBeforeDisapear = 0.9f;
	private float _currentTimeBeforeDisapear;
	private Vector2 _startingPointGesture;
	private Vector2 _endPointGesture;
	private Vector2 _lastPointGesture;
	private Vector2 _midPointGesture;
	private int _gestureCount;

	private bool _registeredOnExitScene;

	[SerializeField] float _radius = 20;
	[SerializeField] float _durationRain = 5;
	[SerializeField] private int _nbBulletRain = 50;
	/// <summary>
	/// Static, so this one switch enables or disables the gesture for every instance at once.
	/// </summary>
	private static bool _doubleSlideDownEnabled = true;

    private void Start()
    {
        Init();
        _registeredOnExitScene = true;
        CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.begin += OnGestureBegin;
        CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.move += OnGestureMove;
        CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.cancel += OnGestureCancel;
        CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.end += OnGestureEnd;
    }

    private void OnDestroy()
    {
        // Handlers are removed only after Start has subscribed them, so a component destroyed
        // before Start never touches the controller.
        if (_registeredOnExitScene)
            OnStartExitScene();
    }

    private void OnStartExitScene()
    {
        _registeredOnExitScene = false;
        if (CavemenSingleton.InGameInputController != null) { 
            CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.begin -= OnGestureBegin;
            CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.move -= OnGestureMove;
            CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.cancel -= OnGestureCancel;
            CavemenSingleton.InGameInputController.weaponDoubleSlideEvents.end -= OnGestureEnd;
        }
    }

    public static bool DoubleSlideDownEnabled
	{
		get { return _doubleSlideDownEnabled; }
		set { _doubleSlideDownEnabled = value; }
	}
	private bool OnGestureBegin()
	{
        // A failed begin leaves IsGestureFailed set and skips Reset, so the following move and end
        // events are ignored.
        if (!DoubleSlideDownEnabled || !_deck.IsSomethingSelected())
		{
			GestureFailure();
			return false;
		}

		Reset();
		_startingPointGesture = GetCurrentGesturePosition();
		_lastPointGesture = _startingPointGesture;

		return true;
	}
	private void OnGestureCancel()
	{
		GestureFailure();
	}
	private void OnGestureMove()
	{
		if (IsGestureFailed)
			return;

		Vector2 CurrentPoint = GetCurrentGesturePosition();
		// Screen-space y grows upward, so any rise between two samples fails the gesture; the
		// sample is still added to the sum but End ignores it.
		if (CurrentPoint.y > _lastPointGesture.y)
		{
			GestureFailure();
		}
		_lastPointGesture = CurrentPoint;
		_midPointGesture += _lastPointGesture;
		_gestureCount++;
	}
	private void OnGestureEnd()
	{
		_endPointGesture = GetCurrentGesturePosition();

		if (!IsGestureFailed && CheckGesture())
		{
			// Averages the summed move samples; e.g. moves at (100,300), (110,200) and (120,100)
			// sum to (330,600) and give (110,200) as the rain position.
			_midPointGesture /= (float)_gestureCount;
            if(_deck.GetSelectedPower() != null)
			    _deck.GetSelectedPower().StartRain(PowerController.EPowerType.E_GLOBAL, _midPointGesture, _radius, _durationRain, _nbBulletRain);
			Debug.Log("Double slide down gesture");
		}
	}

	protected override void Reset()
	{
		base.Reset();

		_gestureCount = 0;
		_startingPointGesture = Vector2.zero;
		_endPointGesture = Vector2.zero;
		_lastPointGesture = Vector2.zero;
		_midPointGesture = Vector2.zero;
	}
	private bool CheckGesture()
	{
		Vector2 gestureVector = _endPointGesture - _startingPointGesture;
		// Rejects swipes shorter than MinimumGestureLength pixels and swipes that end higher than
		// they began.
		if (gestureVector.magnitude < MinimumGestureLength || (_startingPointGesture.y < _endPointGesture.y))
			return false;

		gestureVector.Normalize();
		Vector2 heightAxis = -Vector2.up;
		// Both vectors are unit length, so this is the plain dot product; e.g. a swipe of (30,-60)
		// normalises to (0.447,-0.894), giving a cosine of 0.894 and about 26.6 degrees, inside
		// the default 45, while (60,-30) gives about 63.4 degrees and fails.
		float angle_cos = Vector2.Dot(gestureVector, heightAxis) / (gestureVector.magnitude * heightAxis.magnitude);
		float angle = Mathf.Acos(angle_cos) * Mathf.Rad2Deg;

		bool inLibertyAngle = (Mathf.Abs(angle) < GestureLibertyAngleFromYAxis);

		return inLibertyAngle;
	}
}
