/*
 * The designer's description of one wave, read by Wave.FromWaveConstructor: its template, what
 * starts the next wave (and after how long when it is a timer), and how its loot may be overridden.
 */
using UnityEngine;

public class WaveConstructor : MonoBehaviour
{
	public WaveTemplate template;
	public Wave.ENextWaveCondition nextWaveCondition = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER;
	public float waveTimer = 1f;
	public Wave.ELootOverrideType OverrideLootMethod = Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE;
	public CratePattern OverridenLootPattern;
	public float OverridenLootChance = 0f;
}
