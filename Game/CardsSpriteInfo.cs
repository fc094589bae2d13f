/*
 * Holds static lookup tables that turn card enums and strengths into sprite names and localisation
 * keys. Each lookup indexes by the enum's integer value.
 */
using UnityEngine;
using Valbezo.Game;


public class CardsSpriteInfo
{
	
	private static readonly string[] _background = new string[] {
		"Card_Rarity1",
		"Card_Rarity2",
		"Card_Rarity3",
		"Card_Rarity4"
	};
	
	
	private static readonly string[] _powerStrengthBackground = new string[]
	{
		"Card_LevelBG",
		"Card_LevelBG",
		"Card_LevelBG",
		"Card_LevelBG",
	};
	
	private static readonly string[] _passiveStrengthBackground = new string[]
	{
		"Card_LevelBG",
		"Card_LevelBG",
		"Card_LevelBG",
		"Card_LevelBG",
	};
	/// <summary>
	/// These keys follow the same order as the rarity backgrounds: three standard rarities, then
	/// elite.
	/// </summary>
	public static string[] LockKeyRarity = 
	{
		"Rarity1",
		"Rarity2",
		"Rarity3",
		"Elite",
	};
	/// <summary>
	/// Five keys indexed by the passive effect enum when the pack popup builds its description.
	/// </summary>
	public static string[] LockKeyPassiveEffect = new string[]
	{
		"FoodRegen_Desc",
		"Effect_Burning_Boost_Desc",
		"Effect_Ice_Boost_Desc",
		"Effect_Piercing_Boost_Desc",
		"Slow_Desc"
	};
	public static string[] LockKeyPowerEffectElite = new string[]
	{
		"Effect_Burning_Power_Elite_Desc",
		"Effect_Ice_Power_Elite_Desc",
		"Effect_Piercing_Power_Elite_Desc"
	};
	
	/// <summary>
	/// Indexed by the power effect enum, in the same fire, ice, piercing order as the columns of
	/// _powerType.
	/// </summary>
	public static string[] LockKeyPowerEffect = new string[]
	{
		"Effect_Burning_Power_Desc",
		"Effect_Ice_Power_Desc",
		"Effect_Piercing_Power_Desc"
	};
	
	
	/// <summary>
	/// The rarity cast to int indexes four entries, so only enum values 0 to 3 are in range.
	/// </summary>
	public static string GetBackground(PowerCard.ERarity rarity)
	{
		return _background[(int)rarity];
	}
	
	public static string GetPowerStrengthBackground(PowerCard.ERarity rarity)
	{
		return _powerStrengthBackground[(int)rarity];
	}
	
	/// <summary>
	/// Takes a power card rarity as its index, the same way as the power variant.
	/// </summary>
	public static string GetPassiveStrengthBackground(PowerCard.ERarity rarity)
	{
		return _passiveStrengthBackground[(int)rarity];
	}
	
	private static readonly string[] _strength = new string[] {
		"Card_Power_1",
		"Card_Power_2",
		"Card_Power_3",
		"Card_Power_4",
		"Card_Power_5",
		"Card_Power_6",
		"Card_Power_7",
		"Card_Power_8"
	};
	
	/// <summary>
	/// Strength is 1-based: strength 1 gives Card_Power_1 and 8 gives Card_Power_8, while 0 or
	/// anything above 8 is out of range.
	/// </summary>
	public static string GetStrength(int strength)
	{
		return _strength[strength-1];
	}
	
	/// <summary>
	/// Rows are projectile types and columns are effect types. For example, projType 1 with
	/// effectType 2 gives PowerCard_ClubPiercing.
	/// </summary>
	private static string[,] _powerType = new string[,] {
		{
			"PowerCard_RockFire",
			"PowerCard_RockIce",
			"PowerCard_RockPiercing"
		}, {
			"PowerCard_ClubFire",
			"PowerCard_ClubIce",
			"PowerCard_ClubPiercing"
		}
	};
	
	public static string GetPowerType(PowerCard.EProjectileType projType, PowerCard.EEffectType effectType)
	{
		return _powerType[(int)projType,(int)effectType];
	}

	/// <summary>
	/// Six entries, the last two with the same sprite name.
	/// </summary>
	private static string[] _passiveType = new string[] {
		"Passive_Food_Regen",
		"Passive_Burning_Boost",
		"Passive_Ice_Boost",
		"Passive_Piercing_Boost",
		"Passive_Stunning_Boost",
		"Passive_Stunning_Boost",
	};
	
	public static string GetPassiveType(PassiveCard.EPassiveEffect type)
	{
		return _passiveType[(int)type];
	}
}
