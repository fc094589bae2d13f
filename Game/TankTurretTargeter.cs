/*
 * Turns the turret each frame to face the bunker on the horizontal plane, except while the game is
 * paused.
 */
using UnityEngine;

public class TankTurretTargeter : MonoBehaviour
{
    [SerializeField] private GameObject _turret;

    void LateUpdate()
    {
        if(InGameScene.Paused == false && _turret != null)
        {
            Vector3 targetForward = Bunker.Instance.transform.position - transform.position;
            targetForward.y = 0;
            // The inverse term undoes the turret model's rest orientation, which has its up axis
            // along world forward.
            Quaternion targetRotation = Quaternion.LookRotation(targetForward, Vector3.up) * Quaternion.Inverse(Quaternion.LookRotation(Vector3.up, Vector3.forward));
            
            _turret.transform.rotation = targetRotation;
        }
    }
}
