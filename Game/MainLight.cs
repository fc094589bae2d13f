/*
 * Marks the scene's main light: it fills CavemenSingleton.MainLightInstance while it lives.
 */
using UnityEngine;

public class MainLight : MonoBehaviour
{
    private void Awake()
    {
        CavemenSingleton.MainLightInstance = this;
    }

    private void OnDestroy()
    {
        if (CavemenSingleton.MainLightInstance == this)
        {
            CavemenSingleton.MainLightInstance = null;
        }
    }
}
