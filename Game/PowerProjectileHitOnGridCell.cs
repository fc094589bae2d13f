/*
 * SimpleProjectile variant aimed at a grid cell. On each moving frame it looks at the character
 * standing on the target cell. If that character is close and roughly straight below the
 * projectile, it becomes the projectile's hittable and its projectile offset replaces the target
 * offset; otherwise the hittable is cleared.
 */
using UnityEngine;


public class PowerProjectileHitOnGridCell : SimpleProjectile
{
    private float _previousDot;

    private bool _newHittablePossible;



    /// <summary>
    /// Cosine threshold for how nearly straight down the character must lie; 0.97 is about 14
    /// degrees.
    /// </summary>
    private float _ratio = 0.97f;
    public float Ratio
    {
        set
        {
            _ratio = value;
        }
    }

    private float _closeEnough = 3.0f;
    public float CloseEnough
    {
        set
        {
            _closeEnough = value;
        }
    }

    /// <summary>
    /// Meant to be read during the hit event, because the end handling that follows clears the
    /// hittable.
    /// </summary>
    public Hittable NewHittable
    {
        get
        {
            return _hittable;
        }
    }

    protected override void ExtraOnMovingUpdate()
    {
        if( _transformTarget != null )
        {
            if( _transformTarget.GetComponent<GridCell>() != null )
            {
                GridCell c = _transformTarget.GetComponent<GridCell>();

                if( c.CurrentCharacter != null )
                {
                    if (CheckEnoughClose(c.CurrentCharacter.GetComponent<Hittable>()))
                    {
                        _newHittablePossible = true;
                        _hittable = c.CurrentCharacter.GetComponent<Hittable>();
                        _targetOffset = c.CurrentCharacter.PowerProjectileOffset;
                    }
                    else
                    {
                        _hittable = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares the direction straight down from the projectile to the ground plane (y=0) with the
    /// direction to the character. Example: projectile at height 3 with the character directly
    /// beneath it gives a dot of 1, which passes. At height 0 the down vector is zero and the check
    /// fails.
    /// </summary>
    private bool CheckEnoughClose(Hittable hittable)
    {

        Vector3 position = transform.position;
        Vector3 flatPosition = new Vector3(transform.position.x, 0, transform.position.z);
        Vector3 targetPosition = hittable.transform.position;

        if ((targetPosition - position).magnitude > _closeEnough)
        {
            return false;
        }

        Vector3 dirBullet = flatPosition - position;
        Vector3 dirTarget = targetPosition - position;

        float rayDot = Vector3.Dot(dirBullet.normalized, dirTarget.normalized);
        return rayDot > _ratio;
    }
}
