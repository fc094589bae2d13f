/*
 * Abstract component whose subclasses return the list of Hittables found in their area.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PowerAreaDetection : MonoBehaviour
{
    public abstract List<Hittable> Detect();
}
