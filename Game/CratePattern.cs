/*
 * ScriptableObject asset holding a crate's prefab, the reward odds per reward type and the dollar
 * amount formula; Crate asks it for a reward type and then for that type's amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class CratePattern : ScriptableObject
{
	public enum ERewardType
	{
		REWARD_TYPE_DOLLARS = 0,
		REWARD_TYPE_AMMO,
		REWARD_TYPE_HEALTH,
		REWARD_TYPE_WAR_GOODIES,
	}

    public 	GameObject	cratePrefab;
	/// <summary>
	/// One percentage per ERewardType, indexed by enum value; the defaults give each of the four
	/// types 100 / 4 = 25, using integer division.
	/// </summary>
	[HideInInspector]
	public List<float>	percentagesByRewardType = new List<float>(initListFromRewardEnum());
	// $ formula
	public int		formulaConstant = 40;
	public int		formulaDice = 6;
	public int		formulaStep = 10;
	
	private static List<float> initListFromRewardEnum() 
	{
		List<float> res = new List<float>();
		float defaultp = 100 / System.Enum.GetValues(typeof(ERewardType)).Length;

		for(int i = 0; i < System.Enum.GetValues(typeof(ERewardType)).Length; ++i) 
		{
			res.Add(defaultp);
		}
		return res;
	}

	public ERewardType GetReward()
	{
		// Can the crate give you a war goody?
		bool canGiveWarGoody = CavemenSingleton.WaveManagerInstance.CanGiveAWarGoody && (!WarGoodiesManager.Instance.AllWarGoodiesHaveBeenCollected);
		// When war goodies cannot be given, the draw range shrinks by their share; since war
		// goodies is the last type, the cumulative walk then ends before it when the shares sum to
		// 100. Example with 25 each: rew is drawn in 0..75, and rew = 60 passes 25 and 50 and
		// stops at 75, giving HEALTH.
		float rew = UnityEngine.Random.Range(0.0f, canGiveWarGoody ? 100.0f : (100.0f - percentagesByRewardType[(int)ERewardType.REWARD_TYPE_WAR_GOODIES]));
		float curpercent = 0;
		int i = 0;
		for(; i < percentagesByRewardType.Count; ++i) 
		{
			curpercent += percentagesByRewardType[i];
			if(curpercent >= rew) 
			{
				break;
			}
		}
		return (ERewardType)i;
	}

	public int GetRewardAmount(ERewardType eRewardType) 
	{
		switch(eRewardType) 
		{
		case ERewardType.REWARD_TYPE_DOLLARS:
			// Random.Range with ints excludes the upper bound, so the roll is 1..6 and the
			// defaults give 40 + 10..60, that is 50 to 100 dollars.
			int randomized = UnityEngine.Random.Range(0, formulaDice) + 1;
			return formulaConstant + (randomized * formulaStep);

		case ERewardType.REWARD_TYPE_AMMO:
			return 1;

		case ERewardType.REWARD_TYPE_HEALTH:
			return 50;

		case ERewardType.REWARD_TYPE_WAR_GOODIES:
			// Only 1 for now.
			return 1;

		default:
			return 0;
		}
	}
}
