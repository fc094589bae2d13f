/*
 * Projectile FX that follows a curve given by an Abstract2DFunction, moving along it by advancing
 * an abscissa. The projectile keeps its own instance of the function prefab. Init asks that
 * instance for the start, hit and end abscissas from the source, destination and control
 * arguments, and sets the speed so that the hit point is reached after the given duration. StartFx
 * places the projectile at the start. While the scene is not paused, Update advances it, turns it
 * along the path, raises the hit event once at the hit abscissa and raises the end event at the
 * end abscissa.
 */
using UnityEngine;

public class PowerProjectileParabolic : AbstractProjectileFx
{
    [SerializeField]
    private Abstract2DFunction _functionPrefab;

    private Abstract2DFunction _localFunction;

    private float _abscissaSpeed = 5.0f;
    private float _hitAbscissa = 1.0f;
    private float _endAbscissa = 2.0f;
    private float _startAbscissa;
    /// <summary>
    /// float.MinValue means idle: Update advances only while the abscissa is at or past the start.
    /// </summary>
    private float _currentAbscissa = float.MinValue;

    private Vector3 _previousPosition = Vector3.zero;

    private bool _hasHit;

    /// <summary>
    /// Replacing the prefab destroys the old instance and creates a new one. The instance is
    /// parented to the projectile's parent, not to the projectile, so it does not move with the
    /// projectile.
    /// </summary>
    public Abstract2DFunction FunctionPrefab
    {
        get
        {
            return _functionPrefab;
        }
        set
        {
            if( _localFunction != null )
            {
                Destroy(_localFunction.gameObject);
            }

            _localFunction = null;

            _functionPrefab = value;

            if( _functionPrefab != null )
            {
                _localFunction = Instantiate(_functionPrefab) as Abstract2DFunction;
                _localFunction.transform.parent = transform.parent;
            }

        }
    }

    private void OnDestroy()
    {
        if (_localFunction != null)
            Destroy(_localFunction.gameObject);
    }
    
    /// <summary>
    /// Needs a function instance to exist. The returned vector packs the start, hit and end
    /// abscissas as x, y and z.
    /// </summary>
    public void Init(float duration, Vector3 source, Vector3 dest, params float[] argsControl)
    {
        Vector3 abscissas = _localFunction.InitForProjectile(source, dest, argsControl);

        InitWithDuration(abscissas, duration);
   }

    private void InitWithSpeed(Vector3 abscissas, float abscissaSpeed)
    {
        InitWithSpeed(abscissas.x, abscissas.y, abscissas.z, abscissaSpeed);
    }

    private void InitWithSpeed(float startAbscissa, float hitAbscissa, float endAbscissa, float abscissaSpeed)
    {
        _startAbscissa = startAbscissa;
        _hitAbscissa = hitAbscissa;
        _endAbscissa = endAbscissa;
        _abscissaSpeed= abscissaSpeed;
    }

    private void InitWithDuration(Vector3 abscissas, float duration)
    {
        InitWithDuration(abscissas.x, abscissas.y, abscissas.z, duration);
    }

    /// <summary>
    /// Speed is derived from the span up to the hit point. Example: start 0, hit 1, duration 0.5
    /// gives 2 per second; with end 2 the whole path takes one second.
    /// </summary>
    private void InitWithDuration(float startAbscissa, float hitAbscissa, float endAbscissa, float duration)
    {
        InitWithSpeed(startAbscissa, hitAbscissa, endAbscissa, (hitAbscissa - startAbscissa) / duration);
    }

    public override void StartFx()
    {
        if ( GetComponent<SimpleFx>() != null )
        {
            GetComponent<SimpleFx>().StartFx();
        }

        _currentAbscissa = _startAbscissa;
        transform.position = _localFunction.GetPosition(_startAbscissa);
        // The initial facing is sampled 0.1 ahead on the curve because there is no previous
        // position yet.
        transform.forward = _localFunction.GetPosition(_startAbscissa + 0.1f) - transform.position;

        _previousPosition = transform.position;
        _hasHit = false;
    }

    private void Awake()
    {
        if( _functionPrefab != null )
        {
            _localFunction = Instantiate(_functionPrefab) as Abstract2DFunction;
            _localFunction.transform.parent = transform.parent;
        }
    }

    private void Update()
    {
        if( InGameScene.Paused)
        {
            return;
        }

        if( _currentAbscissa >= _startAbscissa )
        {
            _currentAbscissa += Time.deltaTime * _abscissaSpeed;
            // Past the end it resets to the idle sentinel and stops any attached SimpleFx before
            // raising the end event.
            if( _currentAbscissa >= _endAbscissa )
            {
                _hasHit = false;
                _currentAbscissa = float.MinValue;
                _previousPosition = Vector3.zero;

                if( GetComponent<SimpleFx>() != null )
                {
                    GetComponent<SimpleFx>().StopFx();
                }
                OnEndFxEvent();
            }
            else
            {
                transform.position = _localFunction.GetPosition(_currentAbscissa);
                // Faces along the step just taken, from the previous frame's position to the new
                // one.
                transform.forward = (transform.position - _previousPosition);
                _previousPosition = transform.position;

                // _hasHit keeps the hit event to one per flight even though later frames stay past
                // the hit abscissa.
                if( _currentAbscissa >= _hitAbscissa && !_hasHit )
                {
                    Vector3 currentPos = transform.position;
                    // Moves to the exact hit point while hit handlers run, then restores the
                    // position the frame had reached.
                    transform.position = _localFunction.GetPosition(_hitAbscissa);
                    _hasHit = true;

                    if (GetComponent<SimpleFx>() != null)
                    {
                        GetComponent<SimpleFx>().StopFx();
                    }
                    OnHitFxEvent();
                    transform.position = currentPos;
                }
            }
        }
    }

}
