/*
 * Serializable per-clip settings pairing an audio clip with a volume multiplier.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioParam
{
    public Single volumeModifier = 1f;
}

[Serializable]
public class AudioConfiguration
{
    public AudioClip audioClip;
    public AudioParam audioParam;
}
