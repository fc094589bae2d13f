/*
 * Links an occlusion outline to the ShootZone nearest to it at start and registers itself with
 * that zone; in the editor it draws a cyan line to the linked zone. FindClosestShootZone scans
 * every ShootZone in the scene and keeps the one with the smallest squared distance.
 */
using UnityEngine;

public class CoverFeedback : OcclusionFeedback
{
    ShootZone _linkedShootZone;
	
	#region Unity API
    protected override void ExtraStart() 
    {
        _linkedShootZone = FindClosestShootZone(transform.position);
        if (_linkedShootZone != null)
            _linkedShootZone.RegisterCoverFeedback(this);
    }
	#endregion
	
	
	#region Public API
    public static ShootZone FindClosestShootZone(Vector3 position)
    {
        ShootZone closestShootZone = null;
        float closestDist = 100000;

        foreach (Object o in FindSceneObjectsOfType(typeof(ShootZone)))
        {
            ShootZone check = (ShootZone)o;
            float squaredDistance = (check.transform.position - position).sqrMagnitude;

            // closestDist is a squared distance starting at 100000, so zones farther than about
            // 316 units are never picked and null comes back; with "<=", a tie goes to the later
            // zone in the scan.
            if (squaredDistance <= closestDist)
            {
                closestDist = squaredDistance;
                closestShootZone = check;
            }
        }
        return closestShootZone;
    }

    void OnDrawGizmos()
    {
        if (_originalMesh == null || _linkedShootZone == null)
            return;
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position, _linkedShootZone.transform.position);
    }
	#endregion
}
