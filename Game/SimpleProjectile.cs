/*
 * Straight-line projectile FX moving at a fixed speed from a source to a target: a live Transform,
 * a fixed point, or a Transform reported through TransformTarget while flight goes to a fixed
 * point. With a live target it homes in every frame. If the target's Hittable dies mid-flight, it
 * flies on toward the spot where the Hittable died. On reaching the target it raises the hit event
 * and ends, either at once or after its optional extra FX finishes stopping. Subclasses hook each
 * moving frame through ExtraOnMovingUpdate.
 */
using Valbezo;
using UnityEngine;

public class SimpleProjectile : AbstractProjectileFx
{
    [SerializeField]
    private float _speed = 5.0f;

    [SerializeField]
    private SimpleFx _additionalFx;

    /// <summary>
    /// When set, the projectile keeps travelling along its last direction after the hit. The reach
    /// test checks _moving, so the hit is raised only once.
    /// </summary>
    [SerializeField]
    private bool _continueMovingAfterHit;

    protected Transform _transformTarget;
    private Transform _fakeTransformTarget;

    protected Vector3 _targetOffset = Vector3.zero;
    protected Vector3 _sourcePos = Vector3.zero;
    private Vector3 _destPos = Vector3.zero;
    private Vector3 _noTargetForward = Vector3.one;
    

    private bool _moving;
    /// <summary>
    /// Subscribed to the died event in SetTarget(Transform) and unsubscribed at the hit, on death
    /// or on destroy.
    /// </summary>
    protected Hittable _hittable;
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

    public Transform TransformTarget
    {
        get
        {
            return _fakeTransformTarget != null ? _fakeTransformTarget : _transformTarget;
        }
    }
 
    /// <summary>
    /// Drops the died-event subscription so that the Hittable does not call into a destroyed
    /// projectile.
    /// </summary>
    private void OnDestroy()
    {
        if (_hittable != null)
        {
            _hittable.onHittableDiedEvent -= HandleHittableDiedEvent;
            _hittable = null;
        }
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }


 
    private void Awake()
    {
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;
    }

    private void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;

        OnSceneWillExit();
    }

    public void SetSource(Vector3 source)
    {
        _sourcePos = source;
    }

    public void SetTargetOffset(Vector3 vOffset)
    {
        _targetOffset = vOffset;
    }

    public void SetTarget(Vector3 target)
    {
        _transformTarget = null;
        _fakeTransformTarget = null;

        _destPos = target;
    }

    /// <summary>
    /// GetComponentInChildren also checks the target itself, so the Hittable is looked for on the
    /// target and its children first, then on its parents.
    /// </summary>
    public void SetTarget(Transform target)
    {
        _transformTarget = target;
        if (target.GetComponentInChildren<Hittable>() != null)
        {
            _hittable = target.GetComponentInChildren<Hittable>();
            _hittable.onHittableDiedEvent += HandleHittableDiedEvent;

        }
        else if (target.GetComponentInParent<Hittable>() != null)
        {
            _hittable = target.GetComponentInParent<Hittable>();
            _hittable.onHittableDiedEvent += HandleHittableDiedEvent;
        }
        _fakeTransformTarget = null;
    }

    /// <summary>
    /// Freezes the target at the dying Hittable's position and aims straight at it from the current
    /// position.
    /// </summary>
    private void HandleHittableDiedEvent(Hittable obj)
    {
        obj.onHittableDiedEvent -= HandleHittableDiedEvent;
        _transformTarget = null;
        _hittable = null;
        _destPos = obj.transform.position;
        _noTargetForward = (_destPos - transform.position).normalized;
    }

    public void SetTarget(Transform target, Vector3 actualTargetPosition)
    {
        _transformTarget = null;
        _fakeTransformTarget = target;
        _destPos = actualTargetPosition;
    }

    public override void StartFx()
    {
        // As in the directional projectile, the initial aim ignores the target offset.
        Vector3 targetDirection = _transformTarget != null ? _transformTarget.position : _destPos;
        targetDirection -= _sourcePos;
        _noTargetForward = targetDirection.normalized;

        transform.position = _sourcePos;

        if( _additionalFx != null )
        {
            _additionalFx.StartFx();
        }
        _moving = true;
    }

    private void Update()
    {
        if( InGameScene.Paused)
        {
            return;
        }

        if (_moving || _continueMovingAfterHit)
        {
            float distanceToMove = _speed * Time.deltaTime;

            Vector3 targetPosition;
            Vector3 spellDirection;
            if (_transformTarget != null)
            {
                targetPosition = _transformTarget.position;
                targetPosition += _targetOffset;
                // Homing: the direction is recomputed toward the live target each frame.
                spellDirection = (targetPosition - transform.position).normalized;
            }
            else
            {
                targetPosition = _destPos;
                targetPosition += _targetOffset;
                spellDirection = _noTargetForward;
            }

            transform.position += spellDirection * distanceToMove;
            Vector3 actualBulletPosition = transform.position;

            ExtraOnMovingUpdate();

            //Reach target
            if (_moving && Vector3.Dot(actualBulletPosition - _sourcePos, actualBulletPosition - targetPosition) >= 0.0f)
            {
                if ( _transformTarget != null && _hittable != null )
                {
                    _hittable.onHittableDiedEvent -= HandleHittableDiedEvent;
                }
                OnHitFxEvent();
                // Records the last direction and target point, and drops the live target, so any
                // movement after the hit continues in a straight line.
                _noTargetForward = spellDirection;
                _destPos = targetPosition;
                _transformTarget = null;
                // If the extra FX is still playing, ending waits for its stop callback so that its
                // visuals can finish.
                if (_additionalFx == null || !_additionalFx.Playing)
                {
                    OnEndFxEvent();
                }
                else
                {
                    _additionalFx.StopFx(fx =>
                    {
                        OnEndFxEvent();
                    });
                }
                _moving = false;
            }
        }
    }

    protected virtual void ExtraOnMovingUpdate()
    {

    }

    /// <summary>
    /// Clears the offset and the hittable before the base end handling. The hit event has already
    /// fired, so hit handlers could still read the hittable.
    /// </summary>
    protected override void OnEndFxEvent()
    {
        _targetOffset = Vector3.zero;

        _hittable = null;

        base.OnEndFxEvent();
    }

}
