/*
 * Drives the game camera in one of three modes, handled in LateUpdate: eased panning from queued
 * input, a timed eased move to a destination, or an animation clip played as a cutscene whose end
 * fires a callback. Panning, moves and clamping all act on a base position. MoveCamera then shifts
 * that position along forward by the zoom and reapplies the rotation captured in Start. Shake
 * effects add an offset on top each frame until they finish. Awake hooks pause, resume and
 * scene-exit events, which are removed on scene exit or, failing that, in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour, IShackableCameraController
{
    /// <summary>
    /// Set by the MoveTo overload that takes a coefficient and cleared only when a move arrives;
    /// while set, E_MOVE_TO advances by _customMoveToCoefficient.
    /// </summary>
    private bool _useCustomMoveToCefficient = false;

    /// <summary>
    /// Pan bounds: both clamps keep x within [rightLimit, leftLimit] and z within [topLimit,
    /// botLimit], so the defaults allow x from -15 to 10 and z from -20 to 40; right and top are
    /// the minimums.
    /// </summary>
    public float leftLimit = 10.0f;
    public float rightLimit = -15.0f;
    public float topLimit = -20.0f;
    public float botLimit = 40.0f;

    public float distanceMaxZoom = 10.0f;

    /// <summary>
    /// Holds the last coefficient given to the MoveTo overload that takes one, and is reused by the
    /// AimTransform and AimPoint overloads without one. Progress grows by the coefficient per
    /// second, so 2 makes a move last 0.5 s.
    /// </summary>
    private float _customMoveToCoefficient = 2.0f;
    public float moveToCoefficient = 2.0f;

    /// <summary>
    /// _hutCamPos is where GoToHut returns; _baseCamPos is the unzoomed position that panning,
    /// moves and clamping change; _actualCamPos is the base plus the zoom offset last written.
    /// </summary>
    private Vector3 _hutCamPos;
    private Vector3 _baseCamPos;
    private Vector3 _actualCamPos;
    private Quaternion _baseCamRotation;
   
    public bool InputEnabled
    {
        get { return this._inputEnabled; }
        set { this._inputEnabled = value; }
    }

    [SerializeField]
    private bool _inputEnabled = true;                      // is this controller responding to player inputs ?

    public bool ClampInLimits
    {
        get { return this._clampInLimits; }
        set { this._clampInLimits = value; }
    }

    /// <summary>
    /// _registeredOnExitScene records that the unhooking in OnStartExitScene is still owed, so
    /// OnDestroy does it only once.
    /// </summary>
    private void Awake()
    {
        CavemenSingleton.CameraControllerInstance = this;
        CavemenSingleton.InGameFlow.PauseEvent += new System.Action(this.OnPause);
        CavemenSingleton.InGameFlow.ResumeEvent += new System.Action(this.OnResume);
        CavemenSingleton.MenuFlow.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        ShackableCameraController.Driver = this;
    }

    public static CameraController Instance
    {
        get { return CavemenSingleton.CameraControllerInstance; }
    }

    /// <summary>
    /// Pauses a cutscene by setting every clip state's speed to 0. OnResume sets speed back to 1,
    /// so any other speed is not restored. The serialized _animation wins over the component's own
    /// animation.
    /// </summary>
    private void OnPause()
    {
        Animation l_Animation = (_animation == null) ? this.animation : _animation;
        if (l_Animation != null)
            foreach (AnimationState l_AnimState in l_Animation)
                l_AnimState.speed = 0.0f;
    }
    private void OnResume()
    {
        Animation l_Animation = (_animation == null) ? this.animation : _animation;
        if (l_Animation != null)
            foreach (AnimationState l_AnimState in l_Animation)
                l_AnimState.speed = 1.0f;
    }

    /// <summary>
    /// Removal with a newly built delegate still matches, since delegate equality compares target
    /// and method.
    /// </summary>
    void OnStartExitScene()
    {
        CavemenSingleton.InGameFlow.PauseEvent -= new System.Action(this.OnPause);
        CavemenSingleton.InGameFlow.ResumeEvent -= new System.Action(this.OnResume);
        CavemenSingleton.MenuFlow.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    /// <summary>
    /// Activates the selected mission's ground first, so that GetComponentInChildren, which skips
    /// inactive objects, can find the Hut under it. Then records the placed position and the
    /// rotation that every MoveCamera call reapplies.
    /// </summary>
    private void Start()
    {
        LevelManager.MissionData levelData = CavemenSingleton.LevelManager.GetSelectedMissionData();
        levelData.LevelGround.SetActive(true);

        MoveBaseCameraToHut();

        this._actualCamPos = this.transform.position;
        this._baseCamRotation = this.transform.rotation;
    }

    private void MoveBaseCameraToHut()
    {
        LevelManager.MissionData levelData = CavemenSingleton.LevelManager.GetSelectedMissionData();
        this.MoveBaseCameraToHut(levelData.LevelGround);
    }

    /// <summary>
    /// Places the camera so its forward ray passes through the Hut under level, with its height set
    /// to the hut's y plus the camera's current y, and makes that both the base and hut position; a
    /// Hut must exist under level. Velocities are zeroed so leftover pan or spring motion does not
    /// carry over.
    /// </summary>
    public void MoveBaseCameraToHut(GameObject level)
    {
        Hut l_Hut = level.GetComponentInChildren<Hut>();
        GameObject l_AimGO = (l_Hut != null) ? l_Hut.gameObject : null;

        Vector3 initialPosition = this.transform.position;

        // rotatedDirection drops straight down to y = 0 and ratio equals -1/forward.y, so
        // newDirection is forward scaled to descend by the camera's y. Example: camera (0,20,0)
        // and forward (0,-0.8,0.6) give rotatedDirection (0,-20,0), direction (0,-16,12), dot 320,
        // ratio 400/320 = 1.25 and newDirection (0,-20,15); a hut at (5,0,30) then gives
        // (5,20,15). A camera y of 0 or a level forward makes dot 0.
        Vector3 rotatedPosition = new Vector3(initialPosition.x, 0, initialPosition.z);
        Vector3 rotatedDirection = rotatedPosition - initialPosition;
        Vector3 direction = transform.forward * rotatedDirection.magnitude;

        float dotProduct = Vector3.Dot(rotatedDirection, direction);
        float ratio = (rotatedDirection.magnitude * direction.magnitude) / dotProduct;

        Vector3 newDirection = ratio * direction;
        Vector3 hutPosition = l_AimGO.transform.position;
        Vector3 newPosition = hutPosition - newDirection;

        this.transform.position = newPosition;

        this._hutCamPos = newPosition;
        this._baseCamPos = newPosition;
        this._velocity = Vector3.zero;
        this._velocitySpringClamp = Vector3.zero;
    }

    public void AimTransform(Transform aim, System.Action callback)
    {
        this.AimTransform(aim, this._customMoveToCoefficient, callback);
    }

    /// <summary>
    /// Uses the same geometry as MoveBaseCameraToHut. aim is read once, so the move does not follow
    /// it, and MoveTo may still re-project and clamp the point.
    /// </summary>
    public void AimTransform(Transform aim, float moveCoeff, System.Action callback)
    {
        Vector3 initialPosition = this.transform.position;

        Vector3 rotatedPosition = new Vector3(initialPosition.x, 0, initialPosition.z);
        Vector3 rotatedDirection = rotatedPosition - initialPosition;
        Vector3 direction = transform.forward * rotatedDirection.magnitude;

        float dotProduct = Vector3.Dot(rotatedDirection, direction);
        float ratio = (rotatedDirection.magnitude * direction.magnitude) / dotProduct;

        Vector3 newDirection = ratio * direction;
        Vector3 targetPosition = aim.position;
        Vector3 newPosition = targetPosition - newDirection;
        
        this.MoveTo(newPosition, moveCoeff, callback);
    }

    public void AimPoint(Vector3 aim, System.Action callback)
    {
        AimPoint(aim, _customMoveToCoefficient, callback);
    }

    public void AimPoint(Vector3 aim, float moveCoeff, System.Action callback)
    {
        Vector3 initialPosition = this.transform.position;

        Vector3 rotatedPosition = new Vector3(initialPosition.x, 0, initialPosition.z);
        Vector3 rotatedDirection = rotatedPosition - initialPosition;
        Vector3 direction = transform.forward * rotatedDirection.magnitude;

        float dotProduct = Vector3.Dot(rotatedDirection, direction);
        float ratio = (rotatedDirection.magnitude * direction.magnitude) / dotProduct;

        Vector3 newDirection = ratio * direction;
        Vector3 targetPosition = aim;
        Vector3 newPosition = targetPosition - newDirection;
        
        this.MoveTo(newPosition, moveCoeff, callback);
    }

    private enum ECameraControlState
    {
        E_INPUTS,
        E_MOVE_TO,
        E_ANIMATION
    };

    /// <summary>
    /// Runs after the Update calls that queue input. While paused nothing moves and shake effects
    /// do not advance.
    /// </summary>
    private void LateUpdate()
    {
        if (CavemenSingleton.InGameFlow.Paused)
            return;

        switch (this._cameraControlState)
        {
            case ECameraControlState.E_INPUTS:
                {
                    if (this._inputEnabled && CavemenSingleton.InGameFlow.InGame)
                    {
                        // Eases from zero toward this frame's queued displacement, with _velocity
                        // carried across frames. The smooth time scales with frame time, about 1 *
                        // 50 / 60 = 0.83 s at 60 fps. Only the eased part is added; the rest is
                        // dropped when the queue is cleared below.
                        Vector3 vDisplaceSmooth = Vector3.SmoothDamp(Vector3.zero,
                                                                        this._frameDisplacement,
                                                                        ref this._velocity,
                                                                        this._smoothTime * 50.0f * Time.deltaTime);

                        this._baseCamPos += vDisplaceSmooth;

                        // Must run before _translating is cleared, since ClampCameraInLimits uses
                        // it to choose between the hard outer wall while dragging and the spring
                        // back inside the limits.
                        if (_clampInLimits)
                        {
                            this._baseCamPos = this.ClampCameraInLimits(_baseCamPos);
                        }

                        this._frameDisplacement = Vector3.zero;
						this._translating=false;

                        this.MoveCamera();
                    }
                }
                break;

            case ECameraControlState.E_MOVE_TO:
                {
                    if (_useCustomMoveToCefficient)
                        _advancement += Time.deltaTime * _customMoveToCoefficient;
                    else
                        _advancement += Time.deltaTime * moveToCoefficient;

                    if (_advancement >= 1.0f)
                    {
                        // Snaps exactly to the destination and switches to input mode before the
                        // callback, so a callback that starts another move or cutscene is not
                        // overwritten.
                        this._baseCamPos = this._destPos;
                        _useCustomMoveToCefficient = false;
                        this._cameraControlState = ECameraControlState.E_INPUTS;
                        this.CallCallback();
                    }
                    else
                    {
                        // SmoothStep eases both ends; at advancement 0.5 it returns 0.5, the
                        // midpoint.
                        this._baseCamPos = Vector3.Lerp(this._sourcePos, this._destPos, Mathf.SmoothStep(0.0f, 1.0f, this._advancement));
                    }

                    this.MoveCamera();
                }
                break;

            case ECameraControlState.E_ANIMATION:
                {
                    Animation animation = (this._animation == null) ? this.animation : this._animation;
                    if (animation != null && !animation.isPlaying)
                    {
                        this._cameraControlState = ECameraControlState.E_INPUTS;
                        this.CallCallback();
                    }
                }
                break;
        }

        ApplyCameraFxs(Time.deltaTime);
    }

    /// <summary>
    /// Adds the summed offset of every active effect to the local position just written. Finished
    /// effects are removed only after their update, so they still add their last offset.
    /// </summary>
    private void ApplyCameraFxs(float dt)
    {
        var offset = Vector3.zero;
        foreach (var f in _activeCameraFxs)
        {
            offset += f.Update(dt);
        }
        this.transform.localPosition += offset;

        _activeCameraFxs.RemoveAll(obj => obj.IsFinished);
    }

    // avoiding jitt when stoping of tapping
    private void MoveCamera()
    {
        // Zoom ratio 0 to 1 slides the camera along forward: 0.5 with distanceMaxZoom 10 puts it 5
        // units ahead of the base position.
        this._actualCamPos = this._baseCamPos + this.transform.forward * this._zoomRatio * this.distanceMaxZoom;
        this.transform.position = this._actualCamPos;
        this.transform.rotation = this._baseCamRotation;
    }

    /// <summary>
    /// Clears the field before calling, so the callback fires at most once and a new one it stores
    /// survives.
    /// </summary>
    private void CallCallback()
    {
        if (this._targetingCallback != null)
        {
            System.Action callback = this._targetingCallback;
            this._targetingCallback = null;
            callback();
        }
    }

    public void MoveTo(Vector3 vTarget, float moveToCoefficient, System.Action callback)
    {
        _useCustomMoveToCefficient = true;
        _customMoveToCoefficient = moveToCoefficient;

        MoveTo(vTarget, callback);
    }

    public void MoveTo(Vector3 vTarget)
    {
        this.MoveTo(vTarget, null);
    }

    /// <summary>
    /// A pending callback is replaced without being called, and queued pan input is dropped.
    /// </summary>
    public void MoveTo(Vector3 vTarget, System.Action callback)
    {
        this._velocity = Vector3.zero;
        this._targetingCallback = callback;
        this._cameraControlState = ECameraControlState.E_MOVE_TO;

        // d is the distance along forward from the target back to the base height, so the
        // destination lies at base height on the forward ray through the target. Example: base y
        // 20, forward (0,-0.8,0.6) and target (5,0,30) give d = -20 / -0.8 = 25 and destination
        // (5,20,15). A negative d becomes 0, leaving the target itself as the destination.
        float d = (vTarget.y - _baseCamPos.y) / this.transform.forward.y;
        d = (d < 0.0f) ? 0.0f : d;

        this._advancement = 0.0f;
        this._sourcePos = this._baseCamPos;
        this._destPos = vTarget - this.transform.forward * d;

        if (_clampInLimits)
        {
            this._destPos = this.ReallyClampInLimits(this._destPos);
            this._destPos.y = this._baseCamPos.y;
        }

        this._frameDisplacement = Vector3.zero;
    }

    /// <summary>
    /// Waits in E_ANIMATION until the clip stops before calling back. If the Animation or the clip
    /// is missing, logs an error and calls the callback at once so callers still proceed.
    /// </summary>
    public void PlayCutscene(string animationName, System.Action callback)
    {
        Animation animation = (this._animation == null) ? this.animation : this._animation;
        if (animation != null && animation[animationName] != null)
        {
            this._targetingCallback = callback;
            this._cameraControlState = ECameraControlState.E_ANIMATION;
            animation.Play(animationName);
        }
        else
        {
            if (animation == null)
            {
                Debug.LogError("[CameraController] Unable to find an animation object.");
            }
            else
            {
                Debug.LogError("[CameraController] Unable to find animation with name \"" + animationName + "\".");
            }
            if (callback != null)
                callback();
        }
    }

    public void PlayCutscene(string animationName)
    {
        this.PlayCutscene(animationName, null);
    }

    /// <summary>
    /// Stops the clip, snaps back to the base position and stored rotation, then fires any pending
    /// callback.
    /// </summary>
    public void StopCutscene()
    {
        Animation animation = (this._animation == null) ? this.animation : this._animation;
        if (animation != null)
            animation.Stop();
        this._cameraControlState = ECameraControlState.E_INPUTS;
        MoveCamera();
        this.CallCallback();
    }

    public void GoToHut(System.Action callB)
    {
        this._cameraControlState = ECameraControlState.E_INPUTS;
        MoveTo(_hutCamPos, callB);
    }

    public void Zoom(float ratio)
    {
        this._zoomRatio = Mathf.Clamp01(ratio);
    }

    /// <summary>
    /// Queues displacement for the next LateUpdate, and calls in one frame add up. Ignored outside
    /// gameplay, during a move or cutscene, or with input disabled.
    /// </summary>
    public void Translate(Vector3 vDisplacement)
    {
        if (CavemenSingleton.InGameFlow.InGame == false)
            return;

        if (this._cameraControlState != ECameraControlState.E_INPUTS)
            return;

        if (this._inputEnabled == false)
            return;
		this._translating=true;
        this._frameDisplacement += vDisplacement;
    }

    /// <summary>
    /// Uses two boxes: clampedVector uses the limits widened by _outerMargins (10), and
    /// clampedConstraint the exact limits. While dragging only the outer box applies, so the camera
    /// can overshoot by up to 10 units. Otherwise, a point past the outer box is put on its edge,
    /// pan velocity is cleared and it springs toward the inner box over about 0.2 s. A point
    /// between the boxes springs inward, and a point inside is unchanged. Example: with leftLimit
    /// 10, x 25 while dragging gives 20, which then springs toward 10 on release.
    /// </summary>
    private Vector3 ClampCameraInLimits(Vector3 vSource)
    {
        Vector3 clampedVector = new Vector3(
                                       Mathf.Clamp(vSource.x, this.rightLimit - _outerMargins, this.leftLimit + _outerMargins),
                                       vSource.y,
                                       Mathf.Clamp(vSource.z, this.topLimit - _outerMargins, this.botLimit + _outerMargins)
                                     );
        Vector3 clampedConstraint = new Vector3(
                                      Mathf.Clamp(vSource.x, this.rightLimit, this.leftLimit),
                                      vSource.y,
                                      Mathf.Clamp(vSource.z, this.topLimit, this.botLimit)
                                    );

        if(_translating) return clampedVector;
        
            if(clampedVector!= vSource)
            {
                this._velocity = Vector3.zero;
                return Vector3.SmoothDamp(clampedVector,
                                        clampedConstraint,
                                        ref _velocitySpringClamp,
                                        _smoothTimeSpringClamp);
            }
            else if(clampedConstraint != vSource)
            {
                return Vector3.SmoothDamp(vSource,
                                        clampedConstraint,
                                        ref _velocitySpringClamp,
                                        _smoothTimeSpringClamp);
            }
            else return vSource;
    }

    private Vector3 ReallyClampInLimits(Vector3 vSource)
    {
        return new Vector3(
                Mathf.Clamp(vSource.x, this.rightLimit, this.leftLimit),
                vSource.y,
                Mathf.Clamp(vSource.z, this.topLimit, this.botLimit)
            );
    }

    [SerializeField]
    private Animation _animation;

    private ECameraControlState _cameraControlState = ECameraControlState.E_INPUTS;

    private System.Action _targetingCallback = null;

    private bool _translating;
    private float _advancement = 0.0f;

    private bool _registeredOnExitScene;

    private float _zoomRatio;
    private Vector3 _frameDisplacement = Vector3.zero;


    private Vector3 _sourcePos = Vector3.zero;
    private Vector3 _destPos = Vector3.zero;

    private bool _clampInLimits = true;
    private Vector3 _velocity = Vector3.zero;
    private float _smoothTime = 1.0f;

    private Vector3 _velocitySpringClamp = Vector3.zero;
    private float _smoothTimeSpringClamp = 0.2f;
    /// <summary>
    /// How far dragging may pass the limits before the hard stop.
    /// </summary>
    private float _outerMargins = 10.0f;

    #region NEW_CAM_EFFECTS
    private GameObject mainCamera;
    private List<CameraFx> _activeCameraFxs = new List<CameraFx>();

    public void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
    {
        var fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration);
        _activeCameraFxs.Add(fx);
    }

    public void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
            float cameraDistanceAmortizement, Transform t)
    {
        var fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration,
            cameraDistanceAmortizement, t, this.transform, false);
        _activeCameraFxs.Add(fx);
    }

    /// <summary>
    /// Passes true as the last constructor argument, unlike the Add overloads, and returns the
    /// effect so the caller keeps a handle to it.
    /// </summary>
    public AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
    {
        var fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, 0f, null, null, true);
        _activeCameraFxs.Add(fx);
        return fx;
    }

    public AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
        float cameraDistanceAmortizement, Transform t)
    {
        var fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, t, this.transform, true);
        _activeCameraFxs.Add(fx);
        return fx;
    }
    #endregion
}
