/*
 * Drives a breakable crate's visual life and reports it through static events. After an Init call
 * the crate scales in with an overshooting pop, then idles and periodically wobbles its inner
 * model until it is broken or deactivated. Death from a hit raises the hit event, then the reward
 * event, with a type and amount drawn from its CratePattern. Once the crate is opening, Update
 * hides the model and shadow, plays the child particle effect, and raises the disappeared event
 * when the effect ends. Scene pause and exit events from InGameScene freeze the effect and unhook
 * the handlers.
 */
using System;
using UnityEngine;
using System.Linq;

// This class implements animations (part of gameplay you could say)
public class Crate : Hittable {

	/// <summary>
	/// Raised from Update once the opening particle effect has finished, so listeners can recycle
	/// the crate.
	/// </summary>
	public static event System.Action<Crate> ACrateDisapearedEvent;
	public static event System.Action<Crate> ACrateHasBeenHitEvent;
	/// <summary>
	/// Raised from SpecificDeath after the hit event, carrying the reward type and amount picked by
	/// the pattern, or ammo with amount 0 when no pattern was set.
	/// </summary>
	public static event System.Action<Crate, CratePattern.ERewardType, int> RewardHasBeenEarnedEvent;

	private enum ECrateAnimationState {
		E_CRATE_ANIMATION_STATE_POPPING,
		E_CRATE_ANIMATION_STATE_IDLE,
		/// <summary>
		/// Has no case in Update's switch, so a crate in this state neither pops nor shakes; it is
		/// the state after opening and after InitToIdle.
		/// </summary>
		E_CRATE_ANIMATION_STATE_CONTINUE_IDLE,
		E_CRATE_ANIMATION_STATE_SHAKING,
	};
	
	public GameObject CrateObject {get{ return crateObject; }}
	
	private ECrateAnimationState			_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_CONTINUE_IDLE;
	private CratePattern					_pattern;
	private GameObject 						crateObject, shadowObject;
	private ParticleSystem 					fxObject;
	
	private bool							_opening, _playingFx;
	/// <summary>
	/// _popAnimRatio grows by twice this per second, so with 1.5 the pop lasts about a third of a
	/// second.
	/// </summary>
	private float							_popAnimationSpeed = 1.5f;
	private float							_popAnimRatio;
	/// <summary>
	/// The idle wait before each shake is this value plus or minus up to 10 percent: 1.35 to 1.65
	/// seconds with 1.5.
	/// </summary>
	private float 							_timeBetweenShakeAnimation = 1.50f;
	private float							_nextShakeAnimationTime;
	/// <summary>
	/// _shakeAnimRatio climbs at _shakeAnimFrequency units per second until it reaches this, so
	/// with 30 and 40 one shake lasts about 1.33 seconds.
	/// </summary>
	private float 							_maxShakeAnimRatio = 40f;
	private float							_shakeAnimRatio;
	private float							_shakeAnimFrequency = 30f;
	/// <summary>
	/// Exponent on the remaining shake fraction that scales the tilt angle; with 2, the tilt at
	/// ratio 20 of 40 is (1 - 0.5)^2 = 0.25 of full.
	/// </summary>
	private float							_shakeAnimAmortizementExponent = 2f;
	private bool							_registeredOnExitScene;
	
	public bool shouldShake = true;
	
	private static readonly float sqrt2By2 = Mathf.Sqrt(2) * 0.5f;
	/// <summary>
	/// Eight unit directions in the horizontal plane, each followed by a zero entry; Update uses
	/// the even indices as tilt axes and the zero slots as the return-to-rest half of each swing.
	/// </summary>
	private static readonly Vector3[] _randomShakeNormalizedPoints = new Vector3[] {
		new Vector3(1, 0, 0), Vector3.zero,
		new Vector3(-sqrt2By2, 0, sqrt2By2), Vector3.zero,
		new Vector3(0, 0, -1), Vector3.zero,
		new Vector3(sqrt2By2, 0, sqrt2By2), Vector3.zero,
		new Vector3(-1, 0, 0), Vector3.zero,
		new Vector3(sqrt2By2, 0, -sqrt2By2), Vector3.zero,
		new Vector3(0, 0, 1), Vector3.zero,
		new Vector3(-sqrt2By2, 0, -sqrt2By2), Vector3.zero,
	};
	
	
	
	/// <summary>
	/// Handlers on InGameScene's static events would otherwise outlive this crate; the flag skips
	/// the removal when OnStartExitScene already ran.
	/// </summary>
	private void OnDestroy()
	{
		if( _registeredOnExitScene )
		{
			OnStartExitScene();
		}
	}
	
	/// <summary>
	/// Restarts the pop animation and makes the crate hittable, keeping whichever pattern was set
	/// before.
	/// </summary>
	public void InitToPopping()
	{
		_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_POPPING;
		transform.localScale = Vector3.zero;
		BaseInit();
		this.collider.enabled = true;
	}
	
	/// <summary>
	/// Same as InitToPopping, but also sets the pattern that FireRewardEvent will draw the reward
	/// from.
	/// </summary>
	public void Init(CratePattern pattern)
	{
		_pattern = pattern;
		
		_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_POPPING;
		transform.localScale = Vector3.zero;
		BaseInit();
		this.collider.enabled = true;
	}
	
	/// <summary>
	/// Shows the crate at its current scale with no pop and no shaking, and with the collider off
	/// so it cannot be hit until something such as SetImmortal(false) turns it back on.
	/// </summary>
	public void InitToIdle(CratePattern pattern)
	{
		_pattern = pattern;
		
		_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_CONTINUE_IDLE;
		
		BaseInit();
		this.collider.enabled = false;
	}

	/// <summary>
	/// Undoes what opening did: re-shows the model and shadow, clears the opening flags, and resets
	/// rotation and hit points; scale and collider are left to the caller.
	/// </summary>
	private void BaseInit()
	{
		crateObject.SetActive(true);
		if(shadowObject)
		{
			shadowObject.SetActive(true);
		}
		
		_popAnimRatio = 0f;
		
		_opening = false;
		_playingFx = false;
		
		transform.rotation = Quaternion.identity;
		
		hitPointProperties.ResetHitPoint();
	}
	
	/// <summary>
	/// Immortality here is only the collider being off, the same switch that Deactivate and
	/// SpecificDeath flip.
	/// </summary>
	public void SetImmortal(bool immortal)
	{
		collider.enabled = !immortal;
	}
	
	/// <summary>
	/// Subscribes to scene events and finds the model, shadow and effect among direct children by
	/// name; the collider starts off and only an Init call turns it on.
	/// </summary>
	private void Awake()
	{
		InGameScene.PauseEvent							+= OnPause;
		InGameScene.ResumeEvent							+= OnResume;
		InGameScene.StartExitInGameSceneEvent			+= OnStartExitScene;
		_registeredOnExitScene = true;
		
		collider.enabled = false;
		
		foreach(Transform subItem in this.transform)
		{
			// The name checks run in order, so a child whose name starts with NoRotation becomes
			// the model even if it also contains Shadow.
			if(subItem.name.StartsWith("NoRotation"))
				crateObject = subItem.gameObject;
			else if(subItem.name.Contains("Shadow"))
				shadowObject = subItem.gameObject;
			else if(subItem.name.StartsWith("PRO_SFX"))
				fxObject = subItem.particleSystem;
		}
		
		// Configuration management
		if(!GraphConfigManagementBFF.SpriteShadowActivated)
		{
			// This searches the whole hierarchy, not just direct children; a destroyed
			// shadowObject then tests false in the if(shadowObject) checks.
			foreach(MeshRenderer subMesh in GetComponentsInChildren<MeshRenderer>())
			{
				if(subMesh.name.Contains("Shadow"))
				{
					Destroy(subMesh.gameObject);
				}
			}
		}
	}
	
	private void OnStartExitScene()
	{
		InGameScene.PauseEvent							-= OnPause;
		InGameScene.ResumeEvent							-= OnResume;
		InGameScene.StartExitInGameSceneEvent			-= OnStartExitScene;
		_registeredOnExitScene = false;
	}
	
	/// <summary>
	/// Enabling or disabling always leaves the crate unhittable and not opening until the next
	/// Init.
	/// </summary>
	private void OnEnable()
	{
		collider.enabled = false;
		_opening = false;
	}
	
	private void OnDisable()
	{
		collider.enabled = false;
		_opening = false;
	}
	
	private void Update()
	{
		// While paused nothing advances, including the opening check below; OnPause separately
		// freezes the particle effect.
		if( InGameScene.Paused )
		{
			return;
		}
		
		
		switch(_animationState)
		{
			case ECrateAnimationState.E_CRATE_ANIMATION_STATE_POPPING:
			{
				// Example: at t = 0.5 the scale is 0.5^0.1 + (1 - cos(0.875 pi)) * 0.5^4, about
				// 0.933 + 1.924 * 0.0625 = 1.05, an overshoot that settles to 1 as t reaches 1.
				float		t = _popAnimRatio;
				t += _popAnimationSpeed * 2f * Time.deltaTime;
				_popAnimRatio = t;

				float 		a = 1f;
				
				if(_popAnimRatio < 1)
				{
					float 		power = Mathf.Pow(t, 0.1f);
					float 		power2 = Mathf.Pow(1 - t, 4);
					float		cos = 1 - Mathf.Cos(t * Mathf.PI * 0.5f * 3.5f);
					a = cos * power2 + power;
				}
				else
				{
					_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_IDLE;
					_nextShakeAnimationTime = _timeBetweenShakeAnimation + UnityEngine.Random.Range(-0.1f, 0.1f)*_timeBetweenShakeAnimation;
				}
				
				transform.localScale = new Vector3(a, a, a);

				break;
			}
			case ECrateAnimationState.E_CRATE_ANIMATION_STATE_IDLE:
			{
				_nextShakeAnimationTime -= Time.deltaTime;
				// A crate that is opening stays idle instead of starting a new shake.
				if(_nextShakeAnimationTime <= 0 && !_opening)
				{
					_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_SHAKING;
					_shakeAnimRatio = 0;
				}
				
				break;
			}
			case ECrateAnimationState.E_CRATE_ANIMATION_STATE_SHAKING:
			{
				// With shouldShake false the state stays SHAKING without advancing, so the crate
				// holds its current tilt until shouldShake turns true or opening begins.
				if(!shouldShake)
				{
					break;
				}
				_shakeAnimRatio += _shakeAnimFrequency * Time.deltaTime;
				
				if(_shakeAnimRatio < _maxShakeAnimRatio)
				{
					// The integer part picks the array slot and the fraction is progress inside
					// it; a full shake walks the array 2.5 times, since 40 / 16 = 2.5.
					int		intRatio = (int)Mathf.Floor(_shakeAnimRatio);
					int		pointsCount = _randomShakeNormalizedPoints.Length;
					
					int		pointIndex = intRatio % pointsCount;
					float	lerp = _shakeAnimRatio - intRatio;
					
					
					float tAmortization = _shakeAnimRatio / _maxShakeAnimRatio;
					
					
					
					
					// On even slots the tilt grows from 0 about the slot's direction; on odd slots
					// the axis is the negated previous direction and tLerp runs from -1 to 0,
					// tilting back from the same side to rest. Because the array length is even,
					// an odd intRatio always gives an odd pointIndex, so pointIndex - 1 stays in
					// range.
					bool	itTime = (intRatio % 2) == 0;
					
					// Ok - realy not proud of this, cant find a maths solution, mais j'ai la flemme
					
					float tPower = Mathf.Pow(1 - tAmortization, _shakeAnimAmortizementExponent);
					
					float	tLerp = (lerp);
					
					Vector3	from;
					Vector3	to;
					
					if(itTime)
					{
						from = Vector3.zero;
						to = _randomShakeNormalizedPoints[pointIndex];
					}
					else
					{
						from = _randomShakeNormalizedPoints[pointIndex-1];
						to = Vector3.zero;
						tLerp--;
					}
					
					// Peak tilt is 10 degrees times tPower; only the child model rotates, so the
					// root transform and its collider stay put.
					crateObject.transform.rotation = Quaternion.AngleAxis(tLerp * 10 * tPower, to - from);
				}
				else
				{
					_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_IDLE;
					_nextShakeAnimationTime = _timeBetweenShakeAnimation + UnityEngine.Random.Range(-0.1f, 0.1f)*_timeBetweenShakeAnimation;
				}
				
				break;
			}
		}
		
		
		// Runs once per opening: _playingFx blocks re-entry while the effect plays.
		if(_opening && !_playingFx)
		{	
			_animationState = ECrateAnimationState.E_CRATE_ANIMATION_STATE_CONTINUE_IDLE;
			transform.rotation = Quaternion.identity;
			
			fxObject.Play();
			
			// Hiding the model here makes an opening crate vanish at once while the particles keep
			// playing.
			crateObject.SetActive(false);
			if(shadowObject)
			{
				shadowObject.SetActive(false);
			}
			
			_playingFx = true;
		}
		
		// The flags are cleared before the event is raised, so a listener that re-initialises or
		// disposes the crate sees a settled state.
		if(_playingFx && !fxObject.isPlaying)
		{
			_opening = false;
			_playingFx = false;
			if(ACrateDisapearedEvent != null)
			{
				ACrateDisapearedEvent(this);
			}
		}
	}
	
	/// <summary>
	/// Called only from SpecificDeath.
	/// </summary>
	private void FireRewardEvent()
	{
		CratePattern.ERewardType		reward;
		int 							amount;
		
		if(_pattern != null)
		{
			reward = _pattern.GetReward();
			amount = _pattern.GetRewardAmount(reward);
		}
		else
		{
			Debug.LogError("[Crate] Pattern is null defaulting to REWARD_TYPE_AMMO!");
			reward = CratePattern.ERewardType.REWARD_TYPE_AMMO;
			amount = 0;
		}
		Debug.Log("Reward! " + amount + " " + reward);

		if(RewardHasBeenEarnedEvent != null)
		{
			RewardHasBeenEarnedEvent(this, reward, amount);
		}
	}
	
	/// <summary>
	/// Opens the crate without a reward: Update plays the effect and raises the disappeared event,
	/// but neither the hit event nor the reward event fires.
	/// </summary>
	public void Deactivate()
	{
		collider.enabled = false;
		_opening = true;
	}
	
	/// <summary>
	/// Zero playback speed keeps the effect from running on during a pause, while Update is
	/// stopped.
	/// </summary>
	public void OnPause()
	{
		if( fxObject != null )
		{
			fxObject.playbackSpeed = 0.0f;
		}
	}
	
	public void OnResume()
	{
		if( fxObject != null )
		{
			fxObject.playbackSpeed = 1.0f;
		}
	}
	
	public override void SpecificHit(DamageProperties info)
	{
	}

	/// <summary>
	/// The order matters to CrateManager: the hit event removes the crate from its active list and
	/// plays the break sound before the reward event plays the reward sound.
	/// </summary>
	public override void SpecificDeath(DamageProperties info)
	{
		if(ACrateHasBeenHitEvent != null)
		{
			ACrateHasBeenHitEvent(this);
		}
		collider.enabled = false;
		_opening = true;
		FireRewardEvent();
	}
}
