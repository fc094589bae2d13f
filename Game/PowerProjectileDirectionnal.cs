/*
 * Straight-line projectile FX that flies from a source to a target, stretching along its local z
 * axis as it leaves the source and shrinking into the target once it arrives. Callers set the
 * source and a target first: a moving Transform, a fixed point, or a Transform paired with a fixed
 * point. Then they call StartFx. Update moves it by speed times frame time while the game flow is
 * in game. On reaching the target it snaps there and raises the hit event. It then shrinks its z
 * scale at the same rate and raises the end event, which clears all targeting state.
 */
using UnityEngine;

public class PowerProjectileDirectionnal : AbstractProjectileFx
{
    [SerializeField]
    private float _speed = 5.0f;

    [SerializeField]
    private float _bulletSize = 5.0f;
    /// <summary>
    /// Cached reciprocal that turns distance into z scale: a distance equal to the bullet size
    /// gives scale 1. Example: with size 5, having travelled 2.5 gives scale 0.5.
    /// </summary>
    private float _inverseBulletSize;

    private Transform _transformTarget;
    /// <summary>
    /// Reported by TransformTarget but never followed; with this set, flight goes to _destPos
    /// instead.
    /// </summary>
    private Transform _fakeTransformTarget;

    private Vector3 _targetOffset = Vector3.zero;
    private Vector3 _sourcePos = Vector3.zero;
    private Vector3 _destPos = Vector3.zero;
    /// <summary>
    /// Flight direction when there is no live Transform target, computed once in StartFx.
    /// </summary>
    private Vector3 _noTargetForward = Vector3.one;

    private bool _moving;
    private bool _scalingDown;
    private bool _scalingUp;

    private bool _registeredOnExitScene;
    public float Speed
    {
        get
        {
            return _speed;
        }
        set
        {
            _speed = value;
        }
    }

    /// <summary>
    /// Prefers the fake target, so callers see the Transform they passed even when flight uses a
    /// fixed point.
    /// </summary>
    public Transform TransformTarget
    {
        get
        {
            if (_fakeTransformTarget != null)
            {
                return _fakeTransformTarget;
            }
            else
            {
                return _transformTarget;
            }
        }
    }

    private void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    private void Awake()
    {
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;
        _inverseBulletSize = 1.0f / _bulletSize;
    }

    private void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;

        OnSceneWillExit();
    }

    /// <summary>
    /// Resets targets, flags and direction before the base end handling, so the projectile can be
    /// reused with fresh settings.
    /// </summary>
    protected override void OnEndFxEvent()
    {
        _transformTarget = null;
        _fakeTransformTarget = null;

        _targetOffset = Vector3.zero;
        _sourcePos = Vector3.zero;
        _targetOffset = Vector3.zero;

        _moving = false;
        _scalingDown = false;
        _scalingUp = false;

        _noTargetForward = Vector3.one;

        base.OnEndFxEvent();
    }

    public void SetSource(Vector3 source)
    {
        _sourcePos = source;
    }

    public void SetTarget(Vector3 target)
    {
        _transformTarget = null;
        _fakeTransformTarget = null;

        _destPos = target;
    }

    public void SetTarget(Transform target)
    {
        _transformTarget = target;
        _fakeTransformTarget = null;
    }

    public void SetTargetOffset(Vector3 vOffset)
    {
        _targetOffset = vOffset;
    }

    /// <summary>
    /// Lets callers associate a Transform with the shot while the projectile flies to a fixed
    /// position instead of following that Transform.
    /// </summary>
    public void SetTarget(Transform target, Vector3 actualTargetPosition)
    {
        _transformTarget = null;
        _fakeTransformTarget = target;
        _destPos = actualTargetPosition;
    }

    public override void StartFx()
    {
        // The initial aim ignores the target offset; only Update adds the offset.
        Vector3 targetDirection = _transformTarget != null ? _transformTarget.position : _destPos;
        targetDirection -= _sourcePos;
        _noTargetForward = targetDirection.normalized;

        transform.position = _sourcePos;
        transform.forward = _noTargetForward;

        Vector3 localScale = transform.localScale;
        // Starts almost flat along z so the projectile visibly grows out of the source.
        localScale.z = 0.01f;
        transform.localScale = localScale;

        _moving = true;
        _scalingUp = true;
        _scalingDown = false;
    }

    private void Update()
    {
        // Gated on the game flow state rather than on the scene pause flag.
        if (!CavemenSingleton.InGameFlow.InGame)
        {
            return;
        }

        if (_moving)
        {
            float distanceToMove = _speed * Time.deltaTime;
            if (!_scalingDown)
            {
                Vector3 targetPosition;
                Vector3 spellDirection;
                if (_transformTarget != null)
                {
                    targetPosition = _transformTarget.position;
                    targetPosition += _targetOffset;
                    // With a live target it re-aims every frame. Reading forward back gives a unit
                    // direction, so the step length equals distanceToMove.
                    transform.forward = (targetPosition - transform.position);
                    spellDirection = transform.forward;
                }
                else
                {
                    targetPosition = _destPos;
                    targetPosition += _targetOffset;
                    spellDirection = _noTargetForward;
                }

                transform.position += spellDirection * distanceToMove;
                Vector3 actualBulletPosition = transform.position;

                //Reach target
                if (Vector3.Dot(actualBulletPosition - _sourcePos, actualBulletPosition - targetPosition) >= 0.0f)
                {
                    float currentDistanceToTarget = (actualBulletPosition - targetPosition).magnitude;
                    Vector3 localScale = transform.localScale;
                    // The overshoot is taken out of the length right away. Example: overshooting
                    // by 0.5 with size 5 lowers the z scale by 0.1.
                    localScale.z -= currentDistanceToTarget * _inverseBulletSize;
                    transform.localScale = localScale;

                    _scalingDown = true;
                    _scalingUp = false;

                    transform.position = targetPosition;

                    OnHitFxEvent();
                }
                else if (_scalingUp)
                {
                    // While growing, the length matches the distance travelled from the source and
                    // is capped at full scale.
                    Vector3 localScale = transform.localScale;
                    float newScale = (actualBulletPosition - _sourcePos).magnitude * _inverseBulletSize;
                    if( newScale >= 1.0f )
                    {
                        newScale = 1.0f;
                        _scalingUp = false;
                    }

                    localScale.z = newScale;
                    transform.localScale = localScale;
                }

            }
            else
            {
                // While shrinking it stays pinned to the target point, following a live target,
                // and loses length at flight speed. Example: with speed 5 and size 5, a
                // full-length projectile takes about one second to vanish.
                Vector3 targetPosition = _transformTarget != null ? _transformTarget.position : _destPos;
                targetPosition += _targetOffset;
                transform.position = targetPosition;
                Vector3 localScale = transform.localScale;
                float newScale = localScale.z - distanceToMove * _inverseBulletSize;
                if (newScale <= 0)
                {
                    // Restores the near-flat starting length once it has shrunk away.
                    newScale = 0.01f;
                    _scalingDown = false;
                    _moving = false;
                    _scalingUp = false;
                    OnEndFxEvent();
                }

                localScale.z = newScale;
                transform.localScale = localScale;
            }
        }
    }

}
