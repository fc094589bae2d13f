/*
 * Picks one loot table from an inspector-set list by offsetting the caller's index with the
 * current difficulty, and refreshes each table's weight data on start.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootTableSet : MonoBehaviour
{
	[SerializeField]
	private List<LootTable> _lootTableList = null;

	public LootTable GetLootTable(int startingIndex)
	{
		if (_lootTableList.Count == 0)
		{
			return null;
		}

		// Adding current difficulty indicator
		int currentDifficulty = CavemenSingleton.DifficultyManager.CurrentDifficulty;

		int lootTableIndex = startingIndex + currentDifficulty;
		// Example: index 1 plus difficulty 2 with three tables gives 3, which is clamped to 2, the
		// last table.
		lootTableIndex = Mathf.Clamp(lootTableIndex, 0, _lootTableList.Count - 1);

		// Get loot table
		LootTable toReturn = _lootTableList[lootTableIndex];

		return toReturn;
	}

	private void Start()
	{
		foreach (LootTable lootTable in _lootTableList)
		{
			lootTable.RecomputeLootWeightVariables();
		}
	}

	void Awake()
	{
		Debug.Log("Coucou!");
	}

	void OnEnable()
	{
		Debug.Log("Yeahh!");
	}
}
