/*
 * Holds the next mission and map and keeps the weapon equipped in each of four input slots: tap,
 * long press, double finger slide and double long press. Each choice is saved as an int under that
 * slot's key in the protected settings dictionary. Reads and writes go through the static
 * Equipped*Weapon properties, which call GetEquippedWeaponByType and SetEquippedWeaponByType and
 * raise equipmentHasChanged after every set. Before the singleton's Start has run, getters read
 * storage directly and setters only write storage. After Start, reads come from the instance
 * fields, and writes update both the fields and storage.
 */
using UnityEngine;
using Valbezo.Game;
using Valbezo;
using Fp.Math;
using System;

/// <summary>
/// Set of variables used to pilote missions.
/// This class also handles the saving and restoring of the currently equipped weapons.
/// </summary>
public class MissionVariables : MonoBehaviour
{
    #region Static variables
    /// <summary>
    /// Last MissionVariables to run Awake; it stays null until one does, and the static members
    /// then fall back to stored values.
    /// </summary>
    private static MissionVariables _instance = null;
    #endregion
    #region Variables
    // Use to know if weapon are saved
    private bool _init = false;

	/// <summary>
	/// Both fields are hidden from the inspector and never assigned by this class; nextMap defaults
	/// to Map_01.
	/// </summary>
	[HideInInspector]	public WaveManager.EMission nextMission;
	[HideInInspector]	public string nextMap = "Map_01";
    // Weapons equipped
    private AbstractWeapon.EWeapon _eWeaponTap = AbstractWeapon.EWeapon.E_NONE;
    /// <summary>
    /// These backing fields start at E_NONE and are only reached through the private indexer, which
    /// is used only once _init is true.
    /// </summary>
    private AbstractWeapon.EWeapon _eWeaponLongPress = AbstractWeapon.EWeapon.E_NONE;
    private AbstractWeapon.EWeapon _eWeaponDoubleFingerSlide = AbstractWeapon.EWeapon.E_NONE;
    private AbstractWeapon.EWeapon _eWeaponDoubleLongPress = AbstractWeapon.EWeapon.E_NONE;
    #endregion
    #region Delegates
#region Static delegates
    /// <summary>
    /// Raised by each Equipped*Weapon setter with the slot and the value passed in, even when
    /// SetEquippedWeaponByType rejected that value; Start raises it once for every slot.
    /// </summary>
    public static event System.Action<AbstractWeapon.EWeaponType, AbstractWeapon.EWeapon> equipmentHasChanged;
#endregion
    #endregion
    #region Public interface
#region Static encapsulation properties
    /// <summary>
    /// Storage keys in the protected dictionary, one per slot; SaveEntryKeyForWeaponType maps a
    /// slot to its key, and Start passes them straight to InitEquippedWeapon.
    /// </summary>
    private static string _weaponTapSaveEntryKey = "EquippedTapWeapon";
    private static string _weaponLongPressSaveEntryKey = "EquippedLongPressWeapon";
    private static string _weaponDoubleFingerSlideSaveEntryKey = "EquippedDoubleFingerSlideWeapon";
    private static string _weaponDoubleLongPressSaveEntryKey = "EquippedDoubleLongPressWeapon";

    // Singleton instance
    public static MissionVariables Instance { get { return _instance; } }
#endregion
#region Instance encapsulation properties
    // Restoration state
    public bool Init { get { return _init; } }
#endregion
    #endregion
    #region Unity methods
    /// <summary>
    /// Singleton registration
    /// </summary>
    void Awake()
    {
        // A second instance only logs an error and still replaces the static reference below, so
        // the last one to wake wins.
        if (_instance != null)
        {
            Debug.LogError("MissionVariables should be unique.");
        }
        _instance = this;
    }

    /// <summary>
    /// Object initialization
    /// </summary>
    void Start ()
	{
        // Must be set before the four assignments below: SetEquippedWeaponByType updates the
        // fields only when _init is true, so without it the fields would stay E_NONE while later
        // reads, which use the fields from now on, return them.
        _init = true;

        // Force load weapons
        EquippedDoubleFingerSlideWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, _weaponDoubleFingerSlideSaveEntryKey);
        EquippedDoubleLongPressWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, _weaponDoubleLongPressSaveEntryKey);
        EquippedLongPressWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_LONGPRESS, _weaponLongPressSaveEntryKey);
        EquippedTapWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_TAP, _weaponTapSaveEntryKey);

		// Checks every weapon info against the shop and logs an error for each one without a shop
		// item, except the entry named E_NONE.
		foreach(AbstractWeapon.WeaponInfo info in AbstractWeapon.weaponInfoByWeaponType)
        {
			GameItem item = Shop.Instance.GetGameItem(info.name);
			if (item == null)
			{
			    if (info.name != "E_NONE")
			    {
			        Debug.LogError("[MissionVariables] Unable to find a shop item for the non-E_NONE weapon \"" + info.name + "\"!!!");
			    }
			}
		}
    }

	void OnDestroy()
	{
	}

	#endregion
	#region Private and protected methods
	/* Delegate handle for equiment change */
	void WeaponOwnedCountHasChanged(ShopEntry weaponItem, int newOwnedCount)
	{
		// Auto-equips a weapon whose owned count is above zero, but only when its slot is empty,
		// so an existing choice is not replaced here; E_NONE is ignored.
		AbstractWeapon.EWeapon weapon = AbstractWeapon.GetWeaponByName(weaponItem.Name);
		AbstractWeapon.EWeaponType weaponType = AbstractWeapon.GetWeaponTypeByWeapon(weapon);

		if (newOwnedCount > 0 && weapon != AbstractWeapon.EWeapon.E_NONE && GetCurrentEquippedWeapon(weaponType) == AbstractWeapon.EWeapon.E_NONE)
		{
			SetCurrentEquippedWeapon(weaponType, weapon);
		}
	}
#region Static methods

    /// <summary>
    /// The stored value wins only if it exists, is not E_NONE and belongs to this slot's type;
    /// otherwise the first owned weapon in GetWeaponsByType order is used, otherwise E_NONE. For
    /// example, a tap weapon stored under the long press key is ignored, and the first owned long
    /// press weapon is used instead.
    /// </summary>
    private AbstractWeapon.EWeapon InitEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, string saveEntryName)
    {
        int eWeapon = (int)AbstractWeapon.EWeapon.E_NONE;
		if (UserSettings.Instance.GetStoredValue(EEnvDict.E_PROTECTED, saveEntryName, out eWeapon) 
			&& eWeapon != (int)AbstractWeapon.EWeapon.E_NONE 
            && AbstractWeapon.GetWeaponTypeByWeapon((AbstractWeapon.EWeapon)eWeapon) == eWeaponType)
        {
            return (AbstractWeapon.EWeapon)eWeapon;
        }

        foreach(AbstractWeapon.EWeapon weapon in AbstractWeapon.GetWeaponsByType(eWeaponType))
        {
            if (AbstractWeapon.IsWeaponOwned(weapon))
            {
                return weapon;
            }
        }
        return AbstractWeapon.EWeapon.E_NONE;
    }

	// Function to get current equiped weapons from Splash Screen and MapSelected
	public static AbstractWeapon.EWeapon GetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType)
	{
		// Reads through the static properties, so before initialization it returns stored values;
		// an unknown type yields E_NONE.
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:
			return EquippedTapWeapon;
		case AbstractWeapon.EWeaponType.E_LONGPRESS:
			return EquippedLongPressWeapon;
		case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
			return EquippedDoubleLongPressWeapon;
		case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
			return EquippedDoubleFingerSlideWeapon;
		default:
			return AbstractWeapon.EWeapon.E_NONE;
		}
	}

	public static void SetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		// Types outside the four slots are ignored; for a matched slot, the property setter
		// persists the value and raises equipmentHasChanged.
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:
			EquippedTapWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_LONGPRESS:
			EquippedLongPressWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
			EquippedDoubleLongPressWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
			EquippedDoubleFingerSlideWeapon = eWeapon;
			break;
		}
	}
#endregion
#region Weapon equipment methods
    private static string SaveEntryKeyForWeaponType(AbstractWeapon.EWeaponType eWeaponType)
    {
        switch (eWeaponType)
        {
        case AbstractWeapon.EWeaponType.E_TAP: return _weaponTapSaveEntryKey;
        case AbstractWeapon.EWeaponType.E_LONGPRESS: return _weaponLongPressSaveEntryKey;
        case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE: return _weaponDoubleFingerSlideSaveEntryKey;
        case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS: return _weaponDoubleLongPressSaveEntryKey;
        default: return string.Empty;
        }
    }

    /// <summary>
    /// Maps a slot to its backing field; types outside the four slots read as E_NONE, and writes to
    /// them are dropped.
    /// </summary>
    private AbstractWeapon.EWeapon this[AbstractWeapon.EWeaponType eWeaponType]
    {
        get
        {
            switch (eWeaponType)
            {
            case AbstractWeapon.EWeaponType.E_TAP: return _eWeaponTap;
            case AbstractWeapon.EWeaponType.E_LONGPRESS: return _eWeaponLongPress;
            case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE: return _eWeaponDoubleFingerSlide;
            case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS: return _eWeaponDoubleLongPress;
            default: return AbstractWeapon.EWeapon.E_NONE;
            }
        }
        set
        {
            switch (eWeaponType)
            {
            case AbstractWeapon.EWeaponType.E_TAP: _eWeaponTap = value; break;
            case AbstractWeapon.EWeaponType.E_LONGPRESS: _eWeaponLongPress = value; break;
            case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE: _eWeaponDoubleFingerSlide = value; break;
            case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS: _eWeaponDoubleLongPress = value; break;
            }
        }
    }
    private static AbstractWeapon.EWeapon GetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType)
    {
        // Once Start has run, the in-memory field is the source of truth.
        if (_instance != null && _instance._init)
        {
            return _instance[eWeaponType];
        }

        int eWeapon;
        // Before that, the stored int is cast back without any slot check, and a missing entry
        // gives E_NONE.
        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(EEnvDict.E_PROTECTED, SaveEntryKeyForWeaponType(eWeaponType), out eWeapon))
        {
            return (AbstractWeapon.EWeapon)eWeapon;
        }

        return AbstractWeapon.EWeapon.E_NONE;
    }
    /// <summary>
    /// E_NONE as the weapon passes for any real slot, which lets a slot be cleared; a concrete
    /// weapon must belong to the given type; E_NONE as the type is always rejected with a logged
    /// error.
    /// </summary>
    private static bool IsWeaponEquippableForType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
    {
        if (eWeaponType == AbstractWeapon.EWeaponType.E_NONE)
        {
            Debug.LogError("[MissionVariables] You are trying to assign a E_NONE weapon type.");
            return false;
        }

        if (eWeapon != AbstractWeapon.EWeapon.E_NONE)
        {
            if (AbstractWeapon.GetWeaponTypeByWeapon(eWeapon) != eWeaponType)
            {
                Debug.LogError("[MissionVariables] You are trying to assign " + eWeapon + " to the weapon type " + eWeaponType);
                return false;
            }
        }

        return true;
    }
    private static void SetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
    {
        // Do not save a weapon on the wrong slot
        if (!IsWeaponEquippableForType(eWeaponType, eWeapon))
        {
            return;
        }
        
        // Storage is written either way, so sets made before Start are picked up later by
        // InitEquippedWeapon.
        if (_instance != null && _instance._init)
        {
            _instance[eWeaponType] = eWeapon;
        }

        Valbezo.Game.UserSettings.Instance.SetStoredValue(EEnvDict.E_PROTECTED, SaveEntryKeyForWeaponType(eWeaponType), (int)eWeapon);
    }

#endregion
    #endregion
#region Weapon equipment variables
/// <summary>
/// Getter and setter go through the shared helpers, and the event fires after the set call whether
/// or not the value was accepted; the three properties below follow the same pattern.
/// </summary>
public static AbstractWeapon.EWeapon EquippedDoubleFingerSlideWeapon
{
    get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE); }
    set
    {
        SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, value);
        if (equipmentHasChanged != null) { equipmentHasChanged(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, value); }
    }
}

public static AbstractWeapon.EWeapon EquippedDoubleLongPressWeapon
{
    get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS); }
    set
    {
        SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, value);
        if (equipmentHasChanged != null) { equipmentHasChanged(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, value); }
    }
}

public static AbstractWeapon.EWeapon EquippedLongPressWeapon
{
    get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS); }
    set
    {
        SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS, value);
        if (equipmentHasChanged != null) { equipmentHasChanged(AbstractWeapon.EWeaponType.E_LONGPRESS, value); }
    }
}

public static AbstractWeapon.EWeapon EquippedTapWeapon
{
    get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP); }
    set
    {
        SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP, value);
        if (equipmentHasChanged != null) { equipmentHasChanged(AbstractWeapon.EWeaponType.E_TAP, value); }
    }
}
#endregion
}
