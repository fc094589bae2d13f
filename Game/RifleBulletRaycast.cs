/*
 * Checks whether static geometry stands between a shooter and an aim point. Fire casts only
 * against the StaticGameplayObject layer, over the exact segment. GetClosestHit keeps the nearest
 * hit that has no Hittable component. IsTargetOccluded counts a hit at least one unit short of the
 * aim point as occlusion and starts an OcclusionFeedback found on the hit object or one of its
 * parents.
 */
using UnityEngine;

public class RifleBulletRaycast
{
    /// <summary>
    /// Holds a layer index, not a mask; Fire shifts it into a bit mask.
    /// </summary>
    private static int _staticGameplayObjectMask = LayerMask.NameToLayer("StaticGameplayObject");

    public static bool IsTargetOccluded(Vector3 start, Vector3 aimPosition, Hittable target = null)
    {
        RifleHitResult result = Fire(start, aimPosition, target);
        Vector3 hitPosition = result.position;
        target = result.target;

        // Comparing the squared distance with 1 means a blocker within one unit of the aim point
        // does not count as occlusion.
        if (result.hittedCollider != null && (aimPosition - hitPosition).sqrMagnitude >= 1)
        {
            // get occlus fdb
            var occlusFdb = GetComponentInParents<OcclusionFeedback>(result.hittedCollider.transform);
            if (occlusFdb != null)
            {
                occlusFdb.LaunchFeedbackContinuous();
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    static RifleHitResult Fire(Vector3 start, Vector3 aimPosition, Hittable target)
    {
        Vector3 dir = (aimPosition - start);
        int layerMask = 1 << _staticGameplayObjectMask;

        RifleHitResult res = new RifleHitResult();

        // The cast is limited to the segment length, so nothing beyond the aim point is hit.
        RaycastHit[] hitResults = Physics.RaycastAll(start, dir, dir.magnitude, layerMask);

        if (hitResults.Length > 0)
        {
            RaycastHit closestHit = GetClosestHit(hitResults, start); ;
            res.position = closestHit.point;
            if (closestHit.collider != null)
            {
                res.hittedCollider = closestHit.collider;
                res.target = closestHit.collider.GetComponent<Hittable>();
            }
        }
        else
        {
            // With no hit, the shot reaches the aim point and keeps the caller's target.
            res.position = aimPosition;
            res.target = target;
        }

        return res;
    }

    /// <summary>
    /// Get closest RayHit form the start point (we can not use RaycastHit.distance because its distance form current position)
    /// </summary>
    static RaycastHit GetClosestHit(RaycastHit[] hitResults, Vector3 startPoint)
    {
        // If every hit carries a Hittable, this default RaycastHit is returned with a null
        // collider, and IsTargetOccluded then reports no occlusion.
        RaycastHit result = new RaycastHit();

        float closestSqrDist = float.MaxValue;

        for (int i = 0; i < hitResults.Length; ++i)
        {
            var hit = hitResults[i];

            bool isValid = hit.collider != null;

            if (isValid)
            {
                // we won't launch occlu on trees, they are too noisy
                Hittable hittable = hit.collider.GetComponent<Hittable>();
                if (hittable != null)
                {
                    isValid = false;
                }
            }

            if (isValid)
            {
                // if we are here, it's a wall
                float sqrDist = (hit.point - startPoint).sqrMagnitude;

                // if it's the closer wall, keep it
                if (sqrDist < closestSqrDist)
                {
                    closestSqrDist = sqrDist;
                    result = hit;
                }
            }
        }

        return result;
    }

    static T GetComponentInParents<T>(Transform t) where T : Component
    {
        T comp = t.GetComponent<T>();

        // The search stops at the first match or at the root, returning null if no match is found.
        if (comp != null || t.parent == null)
            return comp;
        else
            return GetComponentInParents<T>(t.parent);
    }

    public struct RifleHitResult
    {
        public Vector3 position;
        public Hittable target;
        public Collider hittedCollider;
    }
}
