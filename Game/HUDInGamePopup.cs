/*
 * Closes this popup by passing its transform and false to NavigationManager when OnExit is
 * invoked.
 */
using UnityEngine;

public class HUDInGamePopup : MonoBehaviour
{
    private void OnExit()
    {
        NavigationManager.SetActiveState(transform, false);
    }
}
