/*
 * Equips the player's four weapon slots (tap, long press, double long press, double-finger slide)
 * at scene start. Choices come from MissionVariables, or from fixed defaults when they are not
 * initialized. Each choice is checked against its slot's weapon type, and each valid one is
 * instantiated as a child from its prefab. The checked choices are written back to
 * MissionVariables. On Map_04b the double-long-press slot is forced to the flamethrower, and the
 * saved choice is restored on the exit-scene event or on destruction, whichever comes first.
 */
using UnityEngine;

public class WeaponInstantiator : MonoBehaviour
{
	[SerializeField] private AbstractWeapon.EWeapon _tapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
	[SerializeField] private AbstractWeapon.EWeapon _longpressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
	[SerializeField] private AbstractWeapon.EWeapon _doublelongpressWeapon = AbstractWeapon.EWeapon.E_MACHINEGUN;
	[SerializeField] private AbstractWeapon.EWeapon _doubleslideWeapon;

	// prefab of each weapons
	[SerializeField] private GameObject _simpleRifle;
	[SerializeField] private GameObject _shotGun;
	[SerializeField] private GameObject _mortar;
	[SerializeField] private GameObject _grenade;
	[SerializeField] private GameObject _machinegun;
	[SerializeField] private GameObject _flamethrower;
	[SerializeField] private GameObject _napalm;
	[SerializeField] private GameObject _bombtrail;

	/// <summary>
	/// Double-long-press choice saved before the Map_04b override, restored by
	/// ResetEquippedDoubleLongPressWeapon.
	/// </summary>
	private AbstractWeapon.EWeapon _doubleLongPressEquippedWeaponBeforeDedeLaBraise = AbstractWeapon.EWeapon.E_NONE;
	/// <summary>
	/// True only while subscribed to the exit-scene event, which happens only on Map_04b.
	/// </summary>
	private bool _registeredOnExitScene = false;

	private void OnDestroy()
	{
		// Restores the saved weapon on destruction only if the exit-scene event has not already
		// done so.
		if (_registeredOnExitScene)
		{
			ResetEquippedDoubleLongPressWeapon();
		}
	}

	/// <summary>
	/// Maps a weapon to its prefab field; E_NONE and unlisted values give null.
	/// </summary>
	private GameObject WeaponToPrefab(AbstractWeapon.EWeapon weapon)
	{
		switch (weapon)
		{
			case AbstractWeapon.EWeapon.E_SIMPLERIFLE: return _simpleRifle;
			case AbstractWeapon.EWeapon.E_SHOTGUN: return _shotGun;
			case AbstractWeapon.EWeapon.E_MORTAR: return _mortar;
			case AbstractWeapon.EWeapon.E_GRENADE: return _grenade;
			case AbstractWeapon.EWeapon.E_MACHINEGUN: return _machinegun;
			case AbstractWeapon.EWeapon.E_FLAMETHROWER: return _flamethrower;
			case AbstractWeapon.EWeapon.E_NAPALM: return _napalm;
			case AbstractWeapon.EWeapon.E_BOMBTRAIL: return _bombtrail;
			default: return null;
		}
	}

	private void Awake()
	{
		AbstractWeapon.EWeapon tap, lp, dlp, dfs;
		if (MissionVariables.Instance != null && MissionVariables.Instance.Init == true)
		{
			tap = MissionVariables.EquippedTapWeapon;
			lp = MissionVariables.EquippedLongPressWeapon;

			// On Map_04b the double-long-press slot is forced to the flamethrower for this scene,
			// and the player's choice is kept for restoring on exit.
			if (LoadingSceneManager.CurrentLevelName.Equals("Map_04b"))
			{
				_doubleLongPressEquippedWeaponBeforeDedeLaBraise = MissionVariables.EquippedDoubleLongPressWeapon;
				dlp = AbstractWeapon.EWeapon.E_FLAMETHROWER;
				InGameScene.StartExitInGameSceneEvent += ResetEquippedDoubleLongPressWeapon;
				_registeredOnExitScene = true;
			}
			else
			{
				dlp = MissionVariables.EquippedDoubleLongPressWeapon;
			}
			dfs = MissionVariables.EquippedDoubleFingerSlideWeapon;
		}
		else
		{
			Debug.LogError("[WeaponInstantiator] MissionVariables are not initialized! should not happen! Defaulting weapons");
			tap = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
			lp = AbstractWeapon.EWeapon.E_MORTAR;
			dlp = AbstractWeapon.EWeapon.E_MACHINEGUN;
			dfs = AbstractWeapon.EWeapon.E_NAPALM;
		}

		// A slot keeps its weapon only when the weapon's type matches the slot. A weapon of
		// another type in the tap slot, for instance, becomes E_NONE and nothing is instantiated
		// there.
		if (AbstractWeapon.GetWeaponTypeByWeapon(tap) != AbstractWeapon.EWeaponType.E_TAP)
		{
			tap = AbstractWeapon.EWeapon.E_NONE;
		}
		if (AbstractWeapon.GetWeaponTypeByWeapon(lp) != AbstractWeapon.EWeaponType.E_LONGPRESS)
		{
			lp = AbstractWeapon.EWeapon.E_NONE;
		}
		if (AbstractWeapon.GetWeaponTypeByWeapon(dlp) != AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS)
		{
			dlp = AbstractWeapon.EWeapon.E_NONE;
		}
		if (AbstractWeapon.GetWeaponTypeByWeapon(dfs) != AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE)
		{
			dfs = AbstractWeapon.EWeapon.E_NONE;
		}

		if (tap != AbstractWeapon.EWeapon.E_NONE)
		{
			// Each instantiated weapon is parented under this object.
			GameObject instantiatedTap = (GameObject)GameObject.Instantiate(WeaponToPrefab(tap));
			instantiatedTap.transform.parent = this.transform;
		}
		if (lp != AbstractWeapon.EWeapon.E_NONE)
		{
			GameObject instantiatedLp = (GameObject)GameObject.Instantiate(WeaponToPrefab(lp));
			instantiatedLp.transform.parent = this.transform;
		}
		if (dlp != AbstractWeapon.EWeapon.E_NONE)
		{
			GameObject instantiatedDlp = (GameObject)GameObject.Instantiate(WeaponToPrefab(dlp));
			instantiatedDlp.transform.parent = this.transform;
		}
		if (dfs != AbstractWeapon.EWeapon.E_NONE)
		{
			GameObject instantiatedDfs = (GameObject)GameObject.Instantiate(WeaponToPrefab(dfs));
			instantiatedDfs.transform.parent = this.transform;
		}

		// Writes the checked choices back, so mismatched slots are stored as E_NONE and, on
		// Map_04b, the slot holds the flamethrower until it is restored.
		MissionVariables.EquippedTapWeapon = tap;
		MissionVariables.EquippedLongPressWeapon = lp;
		MissionVariables.EquippedDoubleLongPressWeapon = dlp;
		MissionVariables.EquippedDoubleFingerSlideWeapon = dfs;
	}

	private void ResetEquippedDoubleLongPressWeapon()
	{
		// Unsubscribes and clears the flag first so OnDestroy will not restore a second time.
		InGameScene.StartExitInGameSceneEvent -= ResetEquippedDoubleLongPressWeapon;
		_registeredOnExitScene = false;
		MissionVariables.EquippedDoubleLongPressWeapon = _doubleLongPressEquippedWeaponBeforeDedeLaBraise;
	}
}
