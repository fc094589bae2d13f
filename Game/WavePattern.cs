/*
 * A wave pattern asset: the waves it is made of, in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class WavePattern : ScriptableObject
{
	public List<WaveConstructor> waveList = new List<WaveConstructor>();
}
