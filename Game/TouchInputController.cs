/*
 * Turns camera drag gestures and keyboard or gamepad axes into pan calls on the CameraController
 * of the same GameObject, and eases its zoom toward a toggled target. Drag events from the
 * InGameInputController add the screen movement to _diff. Each Update converts _diff to a world
 * displacement, negated unless _inverseTouch, and clears it. Axis input is used only while no
 * finger is sliding and the drag events are subscribed.
 */
using UnityEngine;
using UnityPG;

public class TouchInputController : MonoBehaviour
{
    [SerializeField]
    private bool _inverseTouch;
    public float YTarget = 0.0f;
    public float XTarget = 4.0f;
    public float ZTarget = -70.0f;

    public event System.Action EndSlideCamera;

    [SerializeField]
    public float XSpeed = 10.0f;
    [SerializeField]
    public float YSpeed = 10.0f;
    [SerializeField]
    public float ZSpeed = 10.0f;

    [SerializeField]
    public float speedModifierCoefficient = 1.0f;

    private float _gamepadAndKeyboardCoefficient = 500.0f;

    Vector2 _last = Vector2.zero;
    Vector2 _diff = Vector2.zero;

    private CameraController _cameraController;

    private bool _slidingFinger = false;
    private float _dezoomTarget;
    private bool _zooming = false;
    private float _localZoomingRatio;
    private float _zoomVelocity;

    void Start()
    {
        this._cameraController = this.GetComponent<CameraController>();
        EnableCameraInputs(true);
    }

    void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame)
            return;


        Vector3 positionCameraChange = new Vector3();
        if (_slidingFinger)
        {
            // Drag deltas are already per-frame sums, so they are not scaled by deltaTime; screen
            // x maps to world x and screen y to world z.
            positionCameraChange.x = -_diff.x * this.speedModifierCoefficient * this.XSpeed;
            positionCameraChange.y = 0f;
            positionCameraChange.z = -_diff.y * this.speedModifierCoefficient * this.ZSpeed;

            positionCameraChange = _inverseTouch ? -positionCameraChange : positionCameraChange;
            this._cameraController.Translate(positionCameraChange);
        }
        else if (_listeningInputs)
        {
            float horizontal = Input.GetAxis("Horizontal");
            float vertical = Input.GetAxis("Vertical");

            if (horizontal != 0.0f || vertical != 0.0f)
            {
                // Axis input is scaled by deltaTime and the 500 factor: axis 1, XSpeed 10 and
                // coefficient 1 at 60 fps give 1 * 1 * 500 * 10 / 60, about 83 units per frame
                // passed to Translate.
                positionCameraChange.x = horizontal
                    * this.speedModifierCoefficient
                    * _gamepadAndKeyboardCoefficient
                    * this.XSpeed * Time.deltaTime;
                positionCameraChange.y = 0.0f;
                positionCameraChange.z = vertical
                    * this.speedModifierCoefficient
                    * _gamepadAndKeyboardCoefficient
                    * this.ZSpeed * Time.deltaTime;

                positionCameraChange = _inverseTouch ? -positionCameraChange : positionCameraChange;
                this._cameraController.Translate(positionCameraChange);
            }
        }

        // Cleared after use so the next frame's drag starts from zero.
        _diff = Vector3.zero;

        if (_zooming)
            _dezoomTarget = 1.0f;
        else _dezoomTarget = 0.0f;

        // Eases toward 1 or 0 over roughly 0.5 s and hands the result to the controller every
        // frame.
        _localZoomingRatio = Mathf.SmoothDamp(_localZoomingRatio, _dezoomTarget, ref _zoomVelocity, 0.5f);
        this._cameraController.Zoom(_localZoomingRatio);
    }

    public void ToggleZoom()
    {
        if (InGameScene.Paused)
            return;

        this._zooming = !this._zooming;
    }

    /// <summary>
    /// Ignored while camera inputs are disabled.
    /// </summary>
    public void GoTo(Vector3 vTarget)
    {
        if (this._listeningInputs)
        {
            this._cameraController.MoveTo(vTarget);
        }
    }

    #region GESTION_TOUCH_INPUT
    public void EnableCameraInputs(bool enable)
    {
        InGameInputController l_InputController = CavemenSingleton.InGameInputController;
        if (l_InputController == null)
        {
            Debug.LogError("[TouchInputController] No Input dispatcher!!!");
            return;
        }

        // _listeningInputs prevents subscribing or unsubscribing twice; a cancelled gesture is
        // handled like its end.
        if (enable && !_listeningInputs)
        {
            l_InputController.cameraEvents.begin += this.OnSlideBegin;
            l_InputController.cameraEvents.move += this.OnSlideMove;
            l_InputController.cameraEvents.end += this.OnSlideEnd;
            l_InputController.cameraEvents.cancel += this.OnSlideEnd;
            this._listeningInputs = true;
        }
        else if (!enable && _listeningInputs)
        {
            l_InputController.cameraEvents.begin -= this.OnSlideBegin;
            l_InputController.cameraEvents.move -= this.OnSlideMove;
            l_InputController.cameraEvents.end -= this.OnSlideEnd;
            l_InputController.cameraEvents.cancel -= this.OnSlideEnd;
            this._listeningInputs = false;
        }
    }

    private bool OnSlideBegin()
    {
        this._slidingFinger = true;
        // Starts from where the gesture began, so movement before the first move event is counted.
        this._last = InGameCursor.Instance.CenteredScreenSpacePositionOnBeganGesture;
        this.OnSlideMove();

        return true;
    }

    private void OnSlideMove()
    {
        Vector2 current = InGameCursor.Instance.CenteredScreenSpacePosition;
        // Several move events in one frame add up until Update consumes them.
        this._diff += this._last - current;

        this._last = current;
    }

    private void OnSlideEnd()
    {
        this._slidingFinger = false;

        if (EndSlideCamera != null)
        {
            EndSlideCamera();
        }
    }

    private bool _listeningInputs;
    #endregion GESTION_TOUCH_INPUT
}
