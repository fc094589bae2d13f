/*
 * Turns a tap on the weapon input into a power activation at the tap position. Start subscribes
 * OnGestureTap to the input controller's tap event, and OnStartExitScene or OnDestroy removes it.
 * A tap fails the gesture when tapping is globally disabled, nothing is selected in the deck, or
 * the cursor is over the HUD. Otherwise the selected power's Start is called with the tap
 * position.
 */
using UnityEngine;

public class TapGesture : Gesture
{
	/// <summary>
	/// Static, so it is shared by every tap gesture instance.
	/// </summary>
	private static bool _tapGestureEnabled = true;
	
	private Vector2 _gesturePosition;
    [SerializeField]
    private GameObject _groundHitFx;
	
	bool _registeredOnExitScene;
	
	#region Unity API
	void OnDestroy()
    {
		if (_registeredOnExitScene)
		{
			OnStartExitScene ();
		}
    }
	
    void Start()
    {
        Init();
		_registeredOnExitScene = true;
        CavemenSingleton.InGameInputController.weaponTapEvents.tap += OnGestureTap;
    }
	#endregion
	void OnStartExitScene()
    {
		_registeredOnExitScene = false;
		
		if(CavemenSingleton.InGameInputController != null)
		{
			CavemenSingleton.InGameInputController.weaponTapEvents.tap -= OnGestureTap;
		}
    }
	
	#region Public API
	public static bool TapGestureEnabled
	{
		get
		{
			return _tapGestureEnabled;
		}
		set
		{
			_tapGestureEnabled = value;
		}
	}
	
	void OnGestureTap()
	{
		if (!TapGestureEnabled || !_deck.IsSomethingSelected() || InGameCursor.Instance.IsOnHud)
        {
            GestureFailure();
            return;
        }
		_gesturePosition = GetCurrentGesturePosition();

        // The result of Start is not acted on.
        if (!_deck.GetSelectedPower().Start(LinkedPowerType, _gesturePosition))
        {
        }
	}
	#endregion
}
