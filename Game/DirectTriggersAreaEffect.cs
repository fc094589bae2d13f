/*
 * Applies the gameplay effect once to everything inside a trigger area. Starting arms the area
 * with a callback; the callback hits each detected Hittable at full ratio, disarms the area and
 * raises the end event.
 */
using System.Collections.Generic;
using UnityEngine;

public class DirectTriggersAreaEffect : PowerAreaEffect
{
    public TriggersAreaDetection areaDetection;

    public override void StartAreaEffect()
    {
        if (areaDetection != null && gameplayEffect != null)
        {
            areaDetection.StartTrigger(Detect);
        }
    }

    /// <summary>
    /// Runs as the detection callback, so the area's contact lists are already filled when the
    /// snapshot is taken.
    /// </summary>
    protected virtual void Detect(TriggersAreaDetection sender)
    {
        List<Hittable> hittables = areaDetection.Detect();
        foreach (Hittable mo in hittables)
        {
            gameplayEffect.DoEffect(mo, 1.0f);
        }

        areaDetection.StopTrigger();

        EndEvent(gameObject);
    }
}
