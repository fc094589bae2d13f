/*
 * Throws projectiles at the hut on a cooldown. Update accumulates in-game time, and once it
 * reaches ShootCooldown a launch is scheduled for the same frame. After the first shot, further
 * shots are scheduled only while noStopShootSpot is negative. Each projectile is aimed one unit
 * above the hut, and the hut takes damage when the projectile reports a hit.
 */
using UnityEngine;

public class CharacterControllerShooting : AbstractCharacterController
{
	/// <summary>
	/// Returns the accumulator: elapsed time minus the cooldowns already used. It keeps growing
	/// once no more shots are scheduled.
	/// </summary>
	public float TimeSinceLastShot
	{
		get { return _fTimeAccu; }
	}
	
	#region Cooldown

	private float _fTimeAccu;
	private bool _willLaunchProjectile;
	private bool _hasShotOnce;
	#endregion
	
	[SerializeField] SimpleFx _humanThrowingAttack;


	private void OnEnable()
	{
		Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_SHOOTING;
		_hasShotOnce = false;
		_willLaunchProjectile = false;
		_fTimeAccu = 0.0f;
	}

	void Update()
	{
		if(!CavemenSingleton.InGameFlow.InGame)
			return;
		_fTimeAccu += Time.deltaTime;

		if (_fTimeAccu >= Character.ShootProperties.ShootCooldown)
		{
			OpenFireOrLeaveNoStopShootZone();
		}
		
		if (_willLaunchProjectile)
			LaunchProjectile();
	}

	void OpenFireOrLeaveNoStopShootZone()
	{
		// The first shot is always allowed. Later shots need a negative noStopShootSpot.
		if (!_hasShotOnce || Character.ShootProperties.noStopShootSpot < 0)
		{
			// Subtracting instead of resetting carries leftover time over. A cooldown of 1 and an
			// accumulator of 1.1 leave 0.1.
			_fTimeAccu -= Character.ShootProperties.ShootCooldown;
			_willLaunchProjectile = true;
			_hasShotOnce = true;
		}
	}
	
	void LaunchProjectile()
	{
		_willLaunchProjectile = false;
		GameObject projectileCopy = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(Character.ShootProperties.ProjectilePrefab);
		if(projectileCopy != null)
		{
			Vector3 onMePos = transform.position;
			// The target is found by a scene search on each launch, while ProjectileHasHit damages
			// CavemenSingleton.Hut.
			Vector3 destPos = (GameObject.FindObjectOfType(typeof(Hut)) as Hut).transform.position + Vector3.up;
			
			if(projectileCopy != null)
			{
			
				PowerProjectileParabolic trans = projectileCopy.GetComponent<PowerProjectileParabolic>();
			
				Vector3 instantiationPosition = transform.position + Vector3.up;
			
				// Flight time is distance divided by speed. 10 units at a speed of 5 give 2 s.
				float fTime = (instantiationPosition - destPos).magnitude / Character.ShootProperties.ProjectileSpeed;
				trans.Init(fTime, instantiationPosition, destPos, new float[]{2.0f});
				trans.StartFx((go)=>{go.GetComponent<AutoDisposablePooledObject>().AutoDispose();}, ProjectileHasHit);
				
				if(_humanThrowingAttack != null)
				{
					_humanThrowingAttack.StartFx();
				}
			}
		}
	}
	
	void ProjectileHasHit(GameObject go)
	{
		CavemenSingleton.Hut.Hit(Character.ShootProperties.DamageProperties);
	}
	
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
}
