using UnityEngine;

public class ContextualWeapon : MonoBehaviour 
{

    // Use this for initialisation
    void Start() 
    {
    }
}
