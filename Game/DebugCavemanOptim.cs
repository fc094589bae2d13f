/*
 * The debug/optimisation object of the scene: it fills CavemenSingleton.DebugCavemanOptim while it
 * lives.
 */
using UnityEngine;

public class DebugCavemanOptim : MonoBehaviour
{
    private void Awake()
    {
        CavemenSingleton.DebugCavemanOptim = this;
    }

    private void OnDestroy()
    {
        if (CavemenSingleton.DebugCavemanOptim == this)
        {
            CavemenSingleton.DebugCavemanOptim = null;
        }
    }
}
