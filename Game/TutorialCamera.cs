/*
 * Asks the player to slide the camera _numberOfMove times. Once the popup shown in StartTuto is
 * closed, CameraHasMoved is subscribed to the touch controller's EndSlideCamera and the move count
 * is reset; reaching the count ends the step. If the player is not done 20 seconds of unpaused
 * time after a close, Update unsubscribes and shows the popup again.
 */
using UnityEngine;

public class TutorialCamera : AbstractTuto
{
	[SerializeField]
	private int _numberOfMove = 2;

	private AbstractTuto.TutoEnded 	_endCallback;
	private TouchInputController 	_touchInput;
	private CameraController 		_camera;

	private bool _inTuto;

	private bool _popupHasBeenClosed;
	private int _currentNbMove = 0;
	private float _popupTimer;

	public override void Init()
	{
		
	}

	public override void StartTuto(AbstractTuto.TutoEnded callback)
	{
		_inTuto = true;

		InitCamera();
		
		_endCallback = callback;

		CavemenSingleton.TutorielPopupManager.ShowPopupTuto("2-Camera", PopupClosed);
		CavemenSingleton.InGameFlow.StartTuto();
	}

	public override void PopupClosed()
	{
		// Each close adds the handler once, and Update removes it before showing the popup again,
		// so repeated closes do not stack subscriptions.
		_touchInput.EndSlideCamera += CameraHasMoved;
		_popupHasBeenClosed = true;
		_currentNbMove = 0;
		CavemenSingleton.InGameFlow.StopTuto();
	}

	private void InitCamera()
	{
		_camera = CavemenSingleton.CameraControllerInstance;
		_touchInput = _camera.GetComponent<TouchInputController>();
	}
	
	private void CameraHasMoved()
	{
		_currentNbMove++;
		// With the default of 2, the second finished slide after the latest close ends the step.
		if(_currentNbMove >= _numberOfMove)
		{
			EndTuto();
		}
	}

	private void EndTuto()
	{
		_inTuto = false;

		// Only InitCamera sets this, so it is null when StartTuto never ran.
		if(_touchInput != null)
		{
			_touchInput.EndSlideCamera -= CameraHasMoved;
		}

		if(_endCallback != null)
		{
			_endCallback(this);
		}
	}

	void Update()
	{
		if(CavemenSingleton.InGameFlow.Paused || !_inTuto)
			return;

		if(_popupHasBeenClosed)
		{
			_popupTimer += Time.deltaTime;
			if(_popupTimer > 20.0f)
			{
				_popupTimer = 0.0f;
				_popupHasBeenClosed = false;
				_touchInput.EndSlideCamera -= CameraHasMoved;
            	CavemenSingleton.TutorielPopupManager.ShowPopupTuto("2-Camera", PopupClosed);
				CavemenSingleton.InGameFlow.StartTuto();
			}
		}
	}
}
