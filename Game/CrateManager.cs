/*
 * Scene-level manager for crates that registers itself through an InGameScene accessor so the
 * static Instance can reach it, then starts its auto-disposable crate pools and indexes them by
 * prefab. It listens to the static Crate events to play break and reward sounds at the crate's
 * position and to hand a vanished crate back to its pool. Event handlers are removed on scene exit
 * or on destruction, whichever comes first.
 */
using System.Collections.Generic;
using UnityEngine;


public class CrateManager : MonoBehaviour {
	
	/// <summary>
	/// Only pools marked auto-disposable are started and indexed; others are logged and skipped.
	/// </summary>
	[SerializeField]
	private List<Pool>		CratePoolList = new List<Pool>();
	/// <summary>
	/// Lookup from prefab to its pool, filled in Awake; a prefab listed in two pools would make
	/// Dictionary.Add throw.
	/// </summary>
	private Dictionary<GameObject, Pool>	poolByPrefab = new Dictionary<GameObject, Pool>();

	[SerializeField]
	private int									maxNumberOfActiveCrate = 5;
	
	/// <summary>
	/// ACrateHasBeenHit removes crates from this list.
	/// </summary>
	private LinkedList<Crate> activeCrates = new LinkedList<Crate>();
	
	private string availablePrefabs;
	

	/// <summary>
	/// Static, so it is shared by every CrateManager; Instance reads the manager through it.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;
	private bool _registeredOnExitScene;
	
	[SerializeField]
	private 	List<AudioClip> _crateSpawnSounds;
	
	[SerializeField]
	private 	List<AudioClip> _crateBreakSounds;
	
	[SerializeField]
	private 	List<AudioClip> _crateCoinsSounds;
	
	[SerializeField]
	private 	List<AudioClip> _crateAmmoSounds;
	
	[SerializeField]
	private 	List<AudioClip> _crateHealthSounds;
	
	[SerializeField]
	private 	List<AudioClip> _crateWarGoodySounds;
	
	private void OnDestroy()
	{
		if( _registeredOnExitScene )
		{
			OnStartExitScene();
		}
		
		// After this, Instance returns null until another manager's Awake sets a new accessor.
		_accessor.DismissAccessor();
		_accessor = null;
	}
	
	public static CrateManager Instance {
		get
		{
			return _accessor == null ? null : _accessor.InGameSceneInstance.CrateManagerInstance;
		}
	}
	
	/// <summary>
	/// Instance only works after this runs, since the accessor is set here.
	/// </summary>
	private void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.CrateManagerInstance = this;
		
		availablePrefabs = string.Empty;
		
		foreach(Pool iPool in CratePoolList)
		{
			if(iPool.AutoDisposablePool)
			{
				iPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
				
				if(iPool.Prefab != null)
				{
					// Text listing of the indexed prefabs, one per line.
					availablePrefabs += " " + iPool.Prefab + "\n";
					poolByPrefab.Add(iPool.Prefab, iPool);
				}
			}
			else
			{
				Debug.LogError("the pool of " + iPool.Prefab + " is not auto-disposable... ignoring it.");
			}
		}
		
		Crate.ACrateHasBeenHitEvent			+= ACrateHasBeenHit;
		Crate.ACrateDisapearedEvent			+= ACrateHasDisappeared;
		Crate.RewardHasBeenEarnedEvent		+= ACrateRewardHasBeenEarned;
		
		Character.SomethingHappenToAnyCharacter += CharacterHasDied;
		
		InGameScene.StartExitInGameSceneEvent			+= OnStartExitScene;
		_registeredOnExitScene = true;
	}
	
	/// <summary>
	/// Also called from OnDestroy when the scene exit event never came, so each handler is removed
	/// once.
	/// </summary>
	private void OnStartExitScene()
	{
		Crate.ACrateHasBeenHitEvent			-= ACrateHasBeenHit;
		Crate.ACrateDisapearedEvent			-= ACrateHasDisappeared;
		Crate.RewardHasBeenEarnedEvent		-= ACrateRewardHasBeenEarned;
		
		Character.SomethingHappenToAnyCharacter -= CharacterHasDied;
		
		InGameScene.StartExitInGameSceneEvent			-= OnStartExitScene;
		_registeredOnExitScene = false;
	}
	
	private void CharacterHasDied(GameObject character, Character.ECharacterEventType eEventType)
	{
		switch(eEventType)
		{
			case Character.ECharacterEventType.E_CHARACTER_EVENT_DIED:
			{
				Character dyingCharacter = character.GetComponent<Character>();
				break;
			}
		}
	}
	
	/// <summary>
	/// A hit crate stops counting as active right away, before its opening effect ends and it is
	/// disposed.
	/// </summary>
	private void ACrateHasBeenHit(Crate crate)
	{
		if(CavemenSingleton.AudioManagerInstance)
			CavemenSingleton.AudioManagerInstance.PlaySoundAtPos(_crateBreakSounds, crate.transform.position);
			
		activeCrates.Remove(crate);
	}

	/// <summary>
	/// Chooses the sound list by reward type; the amount plays no part in the sound.
	/// </summary>
	private void ACrateRewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
	{
		List<AudioClip> clipToPlay = null;
		switch(eRewardType)
		{
			case CratePattern.ERewardType.REWARD_TYPE_AMMO:
				clipToPlay = _crateAmmoSounds;
				break;
			case CratePattern.ERewardType.REWARD_TYPE_DOLLARS:
				clipToPlay = _crateCoinsSounds;
				break;
			case CratePattern.ERewardType.REWARD_TYPE_HEALTH:
				clipToPlay = _crateHealthSounds;
				break;
			case CratePattern.ERewardType.REWARD_TYPE_WAR_GOODIES:
				clipToPlay = _crateWarGoodySounds;
				break;
			default:
				break;
		}
		if(CavemenSingleton.AudioManagerInstance != null)
			CavemenSingleton.AudioManagerInstance.PlaySoundAtPos(clipToPlay, sender.transform.position);
	}
	
	/// <summary>
	/// Returns the crate to its pool when it carries AutoDisposablePooledObject; a crate without it
	/// is left as it is, hidden.
	/// </summary>
	private void ACrateHasDisappeared(Crate crate)
	{
		AutoDisposablePooledObject	pooled = crate.GetComponent<AutoDisposablePooledObject>();
		
		if(pooled != null)
		{
			pooled.AutoDispose();
		}
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "crate.png", false);
	}

}
