/*
 * Keeps a panel's clip window fixed on screen while the panel slides during a transition, by
 * shifting clipRange opposite to the panel's movement in each LateUpdate. The switch handlers
 * start and stop this and restore the clip captured in Awake. Desactivate makes all four handlers
 * do nothing.
 */
using UnityEngine;

/// <summary>
/// Add scrolling effect during a specific transition.
/// </summary>
public class StaticClippingDuringTransitions : MonoBehaviour
{
    bool update;
    bool desactivate;
    Vector3 initial = new Vector3(0, 0, 0);
    Vector4 initialClip = new Vector4(0, 0, 0, 0);

    UIPanel Panel
    {
        get
        {
            return GetComponent<UIPanel>();
        }
    }

    public bool Desactivate
    {
        get
        {
            return desactivate;
        }

        set
        {
            desactivate = value;
        }
    }

    private void Awake()
    {
        // Captured once; both finish handlers restore this value.
        initialClip = Panel.clipRange;
    }

    private void onSwitchStartExit()
    {
        if (!desactivate)
        {
            update = true;
            // An exiting panel measures its movement from where it starts.
            initial = transform.localPosition;
        }
    }

    private void onSwitchFinishExit()
    {
        if (!desactivate)
        {
            update = false;
            Panel.clipRange = initialClip;
        }
    }

    private void onSwitchMiddle()
    {
        if (!desactivate)
        {
            update = true;
            // An entering panel measures its movement from the origin, where it comes to rest.
            initial = new Vector3(0, 0, 0);
        }
    }

    private void onSwitchFinished()
    {
        if (!desactivate)
        {
            update = false;
            Panel.clipRange = initialClip;
        }
    }

    private void LateUpdate()
    {
        if (update)
        {
            // If the panel has moved by (100, 0), the clip centre moves by (-100, 0), so the
            // visible region stays in place; nested clipping controllers are then refreshed.
            Vector3 diff = transform.localPosition - initial;
            Panel.clipRange = initialClip - new Vector4(diff.x, diff.y, 0, 0);

            foreach (UIPanelWithinSlidingPanelClippingController panelWithinSlidingPanel in GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>())
            {
                panelWithinSlidingPanel.DoUpdate();
            }
        }
    }
}
