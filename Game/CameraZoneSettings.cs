/*
 * Copies this zone's four camera limits onto the registered camera controller in Awake; if none is
 * registered yet, the controller keeps its own limits.
 */
using UnityEngine;

public class CameraZoneSettings : MonoBehaviour
{
    public float leftLimit = 10.0f;
    public float rightLimit = -15.0f;
    public float topLimit = -20.0f;
    public float botLimit = 40.0f;

    void Awake()
    {
        CameraController camCtrl = CavemenSingleton.CameraControllerInstance;
        if (camCtrl != null)
        {
            camCtrl.leftLimit = this.leftLimit;
            camCtrl.rightLimit = this.rightLimit;
            camCtrl.topLimit = this.topLimit;
            camCtrl.botLimit = this.botLimit;
        }
    }
}
