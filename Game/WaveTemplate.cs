/*
 * The part of a wave that several waves can share (an asset a WaveConstructor points to): the time
 * between two ranks, how many units the wave has, how many come in a rank, and their class.
 */
using UnityEngine;

public class WaveTemplate : ScriptableObject
{
	public float timeBetween = 0.5f;
	public int totalNumberOfUnits = 10;
	public int numberOfCharInARank = 3;
	public Character.ECharacterClass characterClass = Character.ECharacterClass.E_CHARACTER_CLASS_LIGHT;
}
