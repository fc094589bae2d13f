/*
 * Holds the game's fixed tuning tables as static readonly fields. These cover damage ratios, range
 * thresholds, daily gifts, statistic keys, per-map briefing data, twenty rank levels, XP and
 * dollar factors, reward and gift key strings, achievement figures, and four war goody collections
 * of five items each. Static initializers run in declaration order on first use of the class, so
 * mapInfos is built before mapInfoByMapName indexes it. Several string keys recur across tables as
 * separate literals, so renaming one means editing every copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class StaticGameData 
{

	///Damage Calculations
    public static readonly float coverDamageRatio = 0.5f;
    /// <summary>
    /// Five rows of three factors. Rows 0, 2 and 3 each hold a single 2, in the last, middle and
    /// first column respectively. Rows 1 and 4 are all 1, so used as a multiplier an entry either
    /// keeps a value or doubles it, for example 15 becomes 30. The field is readonly but the array
    /// cells are not, so a write to a cell changes the table everywhere.
    /// </summary>
    public static readonly float[,] damageRatioPerArmorDamageType = new float[,] { { 1f, 1f, 2f }, { 1f, 1f, 1f }, { 1f, 2f, 1f }, { 2f, 1f, 1f } , { 1f, 1f, 1f }};

	///Range
	public static readonly RangeData[] ranges = new RangeData[]{ 
		new RangeData(120, RangeData.ERange.E_RANGE_SHORT),
		new RangeData(180, RangeData.ERange.E_RANGE_LONG),
		new RangeData(100000, RangeData.ERange.E_RANGE_INFINITY)
	};
	
	/// <summary>
	/// DailyGift
	/// </summary>
	public static readonly ItemWinnable[] DailyGift = new ItemWinnable[]{
		new ItemWinnable("Cavemen_Gold", "subtitle", 100, ItemWinnable.ItemWinnableType.E_MONEY),
		new ItemWinnable("Cavemen_Gold", "subtitle", 200, ItemWinnable.ItemWinnableType.E_MONEY),
		new ItemWinnable("Cavemen_Gold", "subtitle", 400, ItemWinnable.ItemWinnableType.E_MONEY),
		new ItemWinnable("Cavemen_Gold", "subtitle", 800, ItemWinnable.ItemWinnableType.E_MONEY),
		new ItemWinnable("Cavemen_Gold", "subtitle", 1000, ItemWinnable.ItemWinnableType.E_MONEY)
	};

	/// <summary>
	/// Statistiques
	/// </summary>
	public static readonly string[] Statistiques = new string[]{ 
		"StatsMenu_BestScore_Easy", "StatsMenu_BestScore_Normal", "StatsMenu_BestScore_Hard",
		"StatsMenu_BestTime_Easy", "StatsMenu_BestTime_Medium", "StatsMenu_BestTime_Hard",
		"StatsMenu_TotalKills", "StatsMenu_GamesPlayed", "StatsMenu_Missions",
		"StatsMenu_TRex", "StatsMenu_Mammoth", "StatsMenu_Humans", "StatsMenu_Triceratops","StatsMenu_Tigers", "StatsMenu_Deck"
	};

	/// <summary>
	/// MissionMenu
	/// </summary>
	public class MapInfo
	{
		public string mapName;
		/// <summary>
		/// The field initializers here (true, the 20s, 0) never survive, because the only
		/// constructor assigns every field of MapInfo from its arguments.
		/// </summary>
		public bool GivingAirSupportItem = true;
		public AirSupportManager.EDropType GivenAirSupportItem;
		public int serviceCrossAmount = 20, serviceStarAmount = 20, soldierMedalAmount = 20;
		public int additionalXpAtFirstWin = 0;
		/// <summary>
		/// Argument order differs from field order: the XP bonus comes second, and the last three
		/// ints go to serviceCrossAmount, serviceStarAmount and soldierMedalAmount. For Map_01 that
		/// gives 20 XP, no air support item, then 30, 2000 and 200. GivenAirSupportItem is still
		/// stored when the flag is false, as in the first three maps.
		/// </summary>
		public MapInfo(string name, int xpBonusAtFirstWin, bool givingAirSupportItem, AirSupportManager.EDropType givenAirSupport,
		               int serviceCrossNbEnemies, int serviceStarScoreAmount, int soldierMedalBunkerAmount)
		{
			mapName = name;
			additionalXpAtFirstWin = xpBonusAtFirstWin;
			GivingAirSupportItem = givingAirSupportItem;
			GivenAirSupportItem = givenAirSupport;
			serviceCrossAmount = serviceCrossNbEnemies;
			serviceStarAmount = serviceStarScoreAmount;
			soldierMedalAmount = soldierMedalBunkerAmount;
		}
		public enum BriefingEnemyState
		{
			E_NONE,
			E_RED,
			E_GREEN
		}
	}

	/// <summary>
	/// Builds a name-keyed index over the given maps. Dictionary.Add throws on a duplicate or null
	/// mapName. Because this runs inside a static initializer, that failure surfaces as a
	/// TypeInitializationException the first time StaticGameData is touched. The 22 names in
	/// mapInfos are currently distinct.
	/// </summary>
	static Dictionary<string, MapInfo> InitMapInfoByMapName(MapInfo[] tMapInfos)
	{
		Dictionary<string, MapInfo> result = new Dictionary<string, MapInfo>();
		foreach(MapInfo mapInfo in tMapInfos)
		{
			result.Add(mapInfo.mapName, mapInfo);
		}
		
		return result;
	}
	
	/// <summary>
	/// BriefingPopup
	/// </summary>
	public static readonly MapInfo[] mapInfos = new MapInfo[]{
		//HandGun
		new MapInfo("Map_01", 20, false, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL, 30, 2000, 200),  
		new MapInfo("Map_02a", 30, false, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL, 40, 1800, 0),
		new MapInfo("Map_02b", 40, false, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL, 50, 5000, 100),


		new MapInfo("Map_03a", 50, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH, 60, 2500, 0),
		new MapInfo("Map_03b", 20, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH, 50, 5500, 100),
		new MapInfo("Map_04a", 20, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM, 50, 4000, 400),

		//Shotgun
		new MapInfo("Map_04b", 30, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM, 80, 5000, 400),
		new MapInfo("Map_05a", 30, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO, 90, 8000, 400),
		new MapInfo("Map_05b", 40, true,AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO, 55, 4000, 200),
		
		//HandGrenade
		new MapInfo("Map_06a", 40, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE, 85, 4500, 200),
		new MapInfo("Map_06b", 50, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE, 85, 7500, 250),
		new MapInfo("Map_07a", 50, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM, 135, 9000, 300),
		
		//MachineGun
		new MapInfo("Map_07b", 60, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM, 95, 5500, 500),
		new MapInfo("Map_08a", 60, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE, 90, 9500, 100),
		new MapInfo("Map_08b", 70, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE, 160, 11000, 500),
		new MapInfo("Map_09a", 70, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM, 85, 7500, 400),
		
		//Missile
		new MapInfo("Map_09b", 80, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH, 110, 10000, 300),
		new MapInfo("Map_09c", 80, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL, 80, 7000, 500),
		new MapInfo("Map_10a", 90, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO, 150, 12000, 500),
		
		//Napalm Canon
		new MapInfo("Map_10b", 90, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM, 180, 15000, 300),
		new MapInfo("Map_10c", 100, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE, 220, 16000, 300),
		
		//Endless Mode
		new MapInfo("Map_Endless01", 10, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL, 250, 10000, 10)
	};

	/// <summary>
	/// Must stay below mapInfos: static field initializers run top to bottom, and if moved above it
	/// this line would pass null and the foreach would throw. The outer Dictionary copy holds the
	/// same MapInfo objects as the array, so editing a MapInfo through either is seen through both.
	/// Reading an unknown name through the indexer throws KeyNotFoundException, which TryGetValue
	/// avoids.
	/// </summary>
	public static readonly Dictionary<string, MapInfo> mapInfoByMapName = new Dictionary<string, MapInfo>(InitMapInfoByMapName(mapInfos));
	
	/// <summary>
	/// Twenty ranks in order. The int rises from 20 to 500 over the first nineteen entries and is
	/// -1 only on the last. Icons alternate, with Icon_Rank01 to 10 on odd ranks and Icon_Rank11 to
	/// 20 on even ranks. Rewards are key and count pairs: rank 1 has none, and ranks 15, 17 and 19
	/// grant each of the five air support keys once, twice and three times.
	/// </summary>
	public static readonly ScoreManager.Level[] levels =
		new ScoreManager.Level[]{
		new ScoreManager.Level("RankName_Level1", "Icon_Rank01", 20, new KeyValuePair<string, int> []{
		}),
		new ScoreManager.Level("RankName_Level2", "Icon_Rank11", 30, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("PowerNapalm", 1)
		}),
		new ScoreManager.Level("RankName_Level3", "Icon_Rank02", 40, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportFieldRepair", 2)
		}),
		new ScoreManager.Level("RankName_Level4", "Icon_Rank12", 50, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 50)
		}),
		new ScoreManager.Level("RankName_Level5", "Icon_Rank03", 70, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("PowerMachineGun", 1)
		}),
		new ScoreManager.Level("RankName_Level6", "Icon_Rank13", 90, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportSupplies", 2)
		}),
		new ScoreManager.Level("RankName_Level7", "Icon_Rank04", 120, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 50)
		}),
		new ScoreManager.Level("RankName_Level8", "Icon_Rank14", 150, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportIncendiaryBombing", 2)
		}),
		new ScoreManager.Level("RankName_Level9", "Icon_Rank05", 180, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 75)
		}),
		new ScoreManager.Level("RankName_Level10", "Icon_Rank15", 210, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportAmmoRecovery", 2)
		}),
		new ScoreManager.Level("RankName_Level11", "Icon_Rank06", 240, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 100)
		}),
		new ScoreManager.Level("RankName_Level12", "Icon_Rank16", 270, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportAreaBombing", 2)
		}),
		new ScoreManager.Level("RankName_Level13", "Icon_Rank07", 300, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 150)
		}),
		new ScoreManager.Level("RankName_Level14", "Icon_Rank17", 330, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 200)
		}),
		new ScoreManager.Level("RankName_Level15", "Icon_Rank08", 360, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportSupplies", 1), new KeyValuePair<string, int>("AirSupportFieldRepair", 1), new KeyValuePair<string, int>("AirSupportAmmoRecovery", 1), new KeyValuePair<string, int>("AirSupportIncendiaryBombing", 1), new KeyValuePair<string, int>("AirSupportAreaBombing", 1)
		}),
		new ScoreManager.Level("RankName_Level16", "Icon_Rank18", 390, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 300)
		}),
		new ScoreManager.Level("RankName_Level17", "Icon_Rank09", 420, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportSupplies", 2), new KeyValuePair<string, int>("AirSupportFieldRepair", 2), new KeyValuePair<string, int>("AirSupportAmmoRecovery", 2), new KeyValuePair<string, int>("AirSupportIncendiaryBombing", 2), new KeyValuePair<string, int>("AirSupportAreaBombing", 2)
		}),
		new ScoreManager.Level("RankName_Level18", "Icon_Rank19", 450, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 400)
		}),
		new ScoreManager.Level("RankName_Level19", "Icon_Rank10", 500, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("AirSupportSupplies", 3), new KeyValuePair<string, int>("AirSupportFieldRepair", 3), new KeyValuePair<string, int>("AirSupportAmmoRecovery", 3), new KeyValuePair<string, int>("AirSupportIncendiaryBombing", 3), new KeyValuePair<string, int>("AirSupportAreaBombing", 3)
		}),
		new ScoreManager.Level("RankName_Level20", "Icon_Rank20", -1, new KeyValuePair<string, int> []{
		new KeyValuePair<string, int>("Dollars", 500)
		})
	};
	
	/// <summary>
	/// Computes for XP
	/// </summary>
	public static readonly float scoreToXpFactorEasy = 0.01f;
	/// <summary>
	/// Easy and hard share the same 0.01 XP factor, and only the dollar factors differ. Read as
	/// multipliers, a score of 5000 gives 50 XP on both, and 30 dollars on easy (0.006) against 50
	/// on hard (0.01).
	/// </summary>
	public static readonly float scoreToXpFactorHard = 0.01f;
	public static readonly float scoreToDollarBonusFactorEasy = 0.006f;
	public static readonly float scoreToDollarBonusFactorHard = 0.01f;

	
	/// <summary>
	/// BossDustBin
	/// </summary>
	public static readonly int formulaConstantForLotteryDollarReward = 10;
	/// <summary>
	/// Three independent ints (10, 4, 10); nothing in this class ties them together, so changing
	/// one leaves the others as they are.
	/// </summary>
	public static readonly int formulaDiceForLotteryDollarReward = 4;
	public static readonly int formulaStepForLotteryDollarReward = 10;

	/// <summary>
	/// Air support names list
	/// </summary>
	public static readonly string airSupportSupplies = "AirSupportSupplies";
	/// <summary>
	/// These strings equal the reward keys written as literals in the levels table, which does not
	/// reference these fields. Renaming a value here without editing those literals splits the two
	/// apart.
	/// </summary>
	public static readonly string airSupportFieldRepair = "AirSupportFieldRepair";
	public static readonly string airSupportAmmoRecovery = "AirSupportAmmoRecovery";
	public static readonly string airSupportAreaBombing = "AirSupportAreaBombing";
	public static readonly string airSupportIncendiaryBombing = "AirSupportIncendiaryBombing";


	/// <summary>
	/// Gift boxes names list
	/// </summary>
	public static readonly string dollars = "Gift_Coins";
	/// <summary>
	/// The dollars field holds Gift_Coins, which is a different string from the Dollars key used in
	/// the level rewards, so the two cannot be swapped for each other.
	/// </summary>
	public static readonly string smallLottery = "Gift_SmallLottery";
	public static readonly string bigLottery = "Gift_BigLottery";
	public static readonly string warGoodie = "Gift_WarGoodie";

	/// <summary>
	/// Numbers used in achievment convert
	/// </summary>
	public static readonly string achievement01map = "Map_02b";
	/// <summary>
	/// Both names also appear in mapInfos, as the third entry and as the last campaign entry before
	/// Map_Endless01. Renaming a map there leaves these pointing at a key that no longer exists.
	/// </summary>
	public static readonly string achievement09map = "Map_10c";
	public static readonly int achievement06money = 200;
	public static readonly int achievement10minutetime= 10;
	public static readonly int achievement11number = 20;
	public static readonly int achievement12number = 21;

	/// <summary>
	/// WarGoodyCollections
	/// </summary>
	public static readonly WarGoodiesManager.WarGoodyCollection[] warGoodyCollections = new WarGoodiesManager.WarGoodyCollection[]{ 
		new WarGoodiesManager.WarGoodyCollection("Collection1", new WarGoodiesManager.WarGoody[]{
		new WarGoodiesManager.WarGoody("Collection1_Item1", 10000),
		new WarGoodiesManager.WarGoody("Collection1_Item2", 2000),
		new WarGoodiesManager.WarGoody("Collection1_Item3", 1200),
		new WarGoodiesManager.WarGoody("Collection1_Item4", 2000),
		new WarGoodiesManager.WarGoody("Collection1_Item5", 800),
		}),
		new WarGoodiesManager.WarGoodyCollection("Collection2", new WarGoodiesManager.WarGoody[]{
		new WarGoodiesManager.WarGoody("Collection2_Item1", 1000),
		new WarGoodiesManager.WarGoody("Collection2_Item2", 600),
		new WarGoodiesManager.WarGoody("Collection2_Item3", 90),
		new WarGoodiesManager.WarGoody("Collection2_Item4", 500),
		new WarGoodiesManager.WarGoody("Collection2_Item5", 310),
		}),
		new WarGoodiesManager.WarGoodyCollection("Collection3", new WarGoodiesManager.WarGoody[]{
		new WarGoodiesManager.WarGoody("Collection3_Item1", 100),
		new WarGoodiesManager.WarGoody("Collection3_Item2", 200),
		new WarGoodiesManager.WarGoody("Collection3_Item3", 150),
		new WarGoodiesManager.WarGoody("Collection3_Item4", 50),
		new WarGoodiesManager.WarGoody("Collection3_Item5", 100),
		}),
		new WarGoodiesManager.WarGoodyCollection("Collection4", new WarGoodiesManager.WarGoody[]{
		new WarGoodiesManager.WarGoody("Collection4_Item1", 20),
		new WarGoodiesManager.WarGoody("Collection4_Item2", 5),
		new WarGoodiesManager.WarGoody("Collection4_Item3", 75),
		new WarGoodiesManager.WarGoody("Collection4_Item4", 40),
		new WarGoodiesManager.WarGoody("Collection4_Item5", 10),
		})
	}; 
	
	/// <summary>
	/// maximum wargoody per level
	/// </summary>
	public static readonly int maxNumberOfWarGoodyPerLevel = 3;
}
