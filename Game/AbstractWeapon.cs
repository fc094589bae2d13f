/*
 * Base of the bunker's weapons and their static table. weaponInfoByWeaponType holds one WeaponInfo
 * per EWeapon, at the index of its value: its name (the weapon's enum name, also the name of its
 * shop item), its gesture type, and the upgrades it accepts (each named after the weapon and the
 * upgrade). A weapon registers itself in the in-game scene under its Type when it awakes, so
 * GetInstance finds it, and leaves on destroy; each bullet its magazine spends fires weaponUsedAmmo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

public abstract class AbstractWeapon : MonoBehaviour
{
    /// <summary>
    /// Each value is also an index into weaponInfoByWeaponType, so the table entries must follow
    /// this declaration order one for one.
    /// </summary>
    public enum EWeapon
    {
        E_NONE,
        E_SIMPLERIFLE,
        E_SHOTGUN,
        E_MORTAR,
        E_GRENADE,
        E_MACHINEGUN,
        E_FLAMETHROWER,
        E_NAPALM,
        E_BOMBTRAIL,
    }

    public enum EWeaponType
    {
        E_NONE,
        E_TAP,
        E_LONGPRESS,
        E_DOUBLELONGPRESS,
        E_DOUBLEFINGERSLIDE,
    }

    public enum EUpgradeType
    {
        E_WIDER_SHOT,
        E_PIERCING_BULLETS,
        E_RELOAD_TIME_REDUCED,
        E_EXTRA_SHOTS,
    }

    public class UpgradeInfo
    {
        public readonly EUpgradeType eUpgrade;
        public readonly string name;

        public UpgradeInfo(EUpgradeType upgrade, string upgradeName)
        {
            eUpgrade = upgrade;
            name = upgradeName;
        }
    }

    /// <summary>
    /// Enumerating a WeaponInfo yields its upgrades in the order they were passed to the
    /// constructor.
    /// </summary>
    public class WeaponInfo : IEnumerable<UpgradeInfo>
    {
        public readonly string name;
        internal readonly EWeaponType weaponType;
        private readonly List<UpgradeInfo> _upgrades = new List<UpgradeInfo>();

        public WeaponInfo(EWeapon weapon, EWeaponType type, params EUpgradeType[] upgrades)
        {
            // Example: E_SHOTGUN gives "E_SHOTGUN". GetWeaponByName matches this text, and
            // IsWeaponOwned looks up the shop item by it.
            name = weapon.ToString();
            weaponType = type;
            foreach (EUpgradeType upgrade in upgrades)
            {
                // Example: E_SHOTGUN with E_WIDER_SHOT gives "E_SHOTGUN_E_WIDER_SHOT".
                _upgrades.Add(new UpgradeInfo(upgrade, name + "_" + upgrade));
            }
        }

        /// <summary>
        /// Throws for an index outside 0 to count-1; weapons built with no upgrades have a count of
        /// 0.
        /// </summary>
        public UpgradeInfo this[int index]
        {
            get { return _upgrades[index]; }
        }

        public IEnumerator<UpgradeInfo> GetEnumerator()
        {
            return _upgrades.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    // Indexed by (int)EWeapon.
    public static readonly WeaponInfo[] weaponInfoByWeaponType = new WeaponInfo[]
    {
        new WeaponInfo(EWeapon.E_NONE, EWeaponType.E_NONE),
        new WeaponInfo(EWeapon.E_SIMPLERIFLE, EWeaponType.E_TAP),
        new WeaponInfo(EWeapon.E_SHOTGUN, EWeaponType.E_TAP,
                       EUpgradeType.E_WIDER_SHOT, EUpgradeType.E_PIERCING_BULLETS,
                       EUpgradeType.E_RELOAD_TIME_REDUCED, EUpgradeType.E_EXTRA_SHOTS),
        new WeaponInfo(EWeapon.E_MORTAR, EWeaponType.E_LONGPRESS),
        new WeaponInfo(EWeapon.E_GRENADE, EWeaponType.E_LONGPRESS),
        new WeaponInfo(EWeapon.E_MACHINEGUN, EWeaponType.E_DOUBLELONGPRESS),
        new WeaponInfo(EWeapon.E_FLAMETHROWER, EWeaponType.E_DOUBLELONGPRESS),
        new WeaponInfo(EWeapon.E_NAPALM, EWeaponType.E_DOUBLEFINGERSLIDE),
        new WeaponInfo(EWeapon.E_BOMBTRAIL, EWeaponType.E_DOUBLEFINGERSLIDE),
    };

    public static event Action<EWeapon> weaponUsedAmmo;

    private InGameScene.InGameSceneAccessor _accessor = null;

    /// <summary>
    /// Read in Awake as the registry key, so it must be answerable before Awake runs.
    /// </summary>
    public abstract EWeapon Type { get; }

    /// <summary>
    /// Read in both Awake and OnDestroy. Unsubscribing only matches if it returns the same magazine
    /// both times.
    /// </summary>
    public abstract AbstractMagazine Magazine { get; }

    public abstract void EnableInput(bool enable);

    /// <summary>
    /// The base version only logs an error, so a weapon that accepts upgrades has to override this.
    /// </summary>
    public virtual void Upgrade(EUpgradeType eUpgrade)
    {
        Debug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
    }

    /// <summary>
    /// Runs after the magazine handler is removed and before the weapon leaves the registry, while
    /// the accessor is still held.
    /// </summary>
    protected virtual void ExtraOnDestroy()
    {
    }

    protected void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        // The indexer assignment replaces any weapon already registered under the same Type.
        _accessor.InGameSceneInstance.AbstractWeaponDictionary[Type] = this;

        if (Magazine != null)
        {
            Magazine.BulletHasBeenUsed += OnBulletHasBeenUsed;
        }
    }

    protected void OnDestroy()
    {
        if (Magazine != null)
        {
            Magazine.BulletHasBeenUsed -= OnBulletHasBeenUsed;
        }

        ExtraOnDestroy();

        Dictionary<EWeapon, AbstractWeapon> weapons = _accessor.InGameSceneInstance.AbstractWeaponDictionary;
        AbstractWeapon registered;
        // Removes the entry only if it still points at this weapon, so destroying a replaced
        // weapon leaves its newer replacement registered.
        if (weapons.TryGetValue(Type, out registered) && registered == this)
        {
            weapons.Remove(Type);
        }
        // Dismissed last, because the registry lookup above needs the scene instance.
        _accessor.DismissAccessor();
        _accessor = null;
    }

    private void OnBulletHasBeenUsed()
    {
        if (weaponUsedAmmo != null)
        {
            // Passes on this weapon's Type, so listeners use one static event instead of
            // subscribing to each magazine.
            weaponUsedAmmo(Type);
        }
    }

    public static List<EWeapon> GetNonNullWeapons()
    {
        List<EWeapon> weapons = new List<EWeapon>();
        // Walks the enum rather than the scene, so it always returns the eight non-E_NONE values
        // in declaration order, whether or not they are present.
        foreach (EWeapon weapon in Enum.GetValues(typeof(EWeapon)))
        {
            if (weapon != EWeapon.E_NONE)
            {
                weapons.Add(weapon);
            }
        }
        return weapons;
    }

    // The weapon of this type living in the current in-game scene, or null.
    public static AbstractWeapon GetInstance(EWeapon eWeapon)
    {
        // The accessor is taken and dismissed within this call. TryGetValue leaves weapon null
        // when no weapon of that type is registered.
        InGameScene.InGameSceneAccessor accessor = InGameScene.GetInGameSceneAccessor();
        AbstractWeapon weapon;
        accessor.InGameSceneInstance.AbstractWeaponDictionary.TryGetValue(eWeapon, out weapon);
        accessor.DismissAccessor();
        return weapon;
    }

    public static EWeapon GetWeaponByName(string weaponName)
    {
        // Exact, case-sensitive match: "E_MORTAR" is found at index 3 and returns E_MORTAR, while
        // unknown text returns E_NONE.
        for (int i = 0; i < weaponInfoByWeaponType.Length; i++)
        {
            if (weaponInfoByWeaponType[i].name == weaponName)
            {
                return (EWeapon)i;
            }
        }
        return EWeapon.E_NONE;
    }

    public static EWeaponType GetWeaponTypeByWeapon(EWeapon eWeapon)
    {
        int index = (int)eWeapon;
        // Guards against ints cast to EWeapon outside the table: (EWeapon)42 gives E_NONE instead
        // of throwing.
        if (index < 0 || index >= weaponInfoByWeaponType.Length)
        {
            return EWeaponType.E_NONE;
        }
        return weaponInfoByWeaponType[index].weaponType;
    }

    /// <summary>
    /// Example: E_TAP gives [E_SIMPLERIFLE, E_SHOTGUN], while E_NONE gives [E_NONE], because the
    /// table's first entry has that type.
    /// </summary>
    public static List<EWeapon> GetWeaponsByType(EWeaponType eWeaponType)
    {
        List<EWeapon> weapons = new List<EWeapon>();
        for (int i = 0; i < weaponInfoByWeaponType.Length; i++)
        {
            if (weaponInfoByWeaponType[i].weaponType == eWeaponType)
            {
                weapons.Add((EWeapon)i);
            }
        }
        return weapons;
    }

    // Owned when the shop item named after the weapon is owned.
    public static bool IsWeaponOwned(EWeapon eWeapon)
    {
        int index = (int)eWeapon;
        // E_NONE has a table entry but is rejected here, so the shop is never asked about it.
        if (eWeapon == EWeapon.E_NONE || index < 0 || index >= weaponInfoByWeaponType.Length)
        {
            return false;
        }
        GameItem item = Shop.Instance.GetGameItem(weaponInfoByWeaponType[index].name);
        // A name with no shop item counts as not owned.
        return item != null && item.IsOwned;
    }
}
