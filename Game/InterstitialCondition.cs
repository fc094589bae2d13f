/*
 * Serializable data record pairing a source and destination UIPanel with a menu count, a reset
 * flag and an interstitial name; it holds no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class InterstitialCondition
{
    public UIPanel  sourceMenu                  = null;
    public UIPanel  destinationMenu             = null;

    public int      countMenuBetweenAds         = 0;
    public bool     seeingTheMenuResetTheCounter = false;

    public string interstitialName = string.Empty;
}
