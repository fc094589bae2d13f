using UnityEngine;

/// <summary>
/// Manages the display of the health's information panel.
/// </summary>
public class StateHelpMenuCavemen : MonoBehaviour
{
    private void OnEnable()
    {
    }

    private void onSwitchMiddle()
    {
        foreach (StatsFormater statFormater in GetComponentsInChildren <StatsFormater>())
        {
            statFormater.Init();
        }

        foreach (InputDependentElement elem in GetComponentsInChildren<InputDependentElement>())
        {
            elem.Init();
        }

    }
}
