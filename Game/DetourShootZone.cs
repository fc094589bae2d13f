/*
 * A ShootZone that is listed in CavemenSingleton.DetourShootZoneList from awake until destroy, and
 * whose empty ExtraStart skips WaveManager registration.
 */
using UnityEngine;

public class DetourShootZone : ShootZone {

    void OnDestroy()
    {
        CavemenSingleton.DetourShootZoneList.Remove(this);
    }
    protected override void ExtraAwake()
    {
        CavemenSingleton.DetourShootZoneList.Add(this);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "DetourShootZone.png", false);       
    }

    protected override void ExtraStart()
    {}
}
