/*
 * Drives a health bar from a Hittable's hit points. Each hit point change sets the hp bar at once,
 * and a second damage bar then drains in Update until it meets the hp bar. Character events hide
 * the bar when the character really dies or reaches the end, and a spawn of the same character
 * refills it. Static passive food regen events start and stop a sound effect. ChangeHittable
 * unsubscribes the previous target before subscribing to the new one, and Start initializes only
 * when that has not happened yet.
 */
using UnityEngine;

public class HUDLifeController : MonoBehaviour
{
	public Hittable _hittableObject;
	private Character _character;
	
	public GameObject _lifeBar;
	
	public UIFilledSprite _hpBar;
	public UIFilledSprite _degatsBar;
	
	public bool _disableLifeBarWhenNoHp = true;
		
	public float _damageSpeed = 1.0f;//speed of the second lifeBar goes up
	
	private int _currentHp = 0;
	private int _maxHp = 0;
	private int _prevHp;
	
	/// <summary>
	/// Set by each hit point change while a damage bar exists, and cleared by Update once the
	/// damage bar has caught up with the hp bar.
	/// </summary>
	private bool _loseHp = false;
	
	/// <summary>
	/// Sound played when you regen because of food passif.
	/// </summary>
	[SerializeField]
	private SimpleFx _foodRegenFeedback;
	
	private float _ratioHp
	{
		get
		{

			return (float)_currentHp / (float)_maxHp;
		}
	}
	
	private float _prevRatioHp
	{
		get
		{
			return (float)_prevHp / (float)_maxHp;
		}
	}
	
	/// <summary>
	/// Lets Start skip a second Initialize after ChangeHittable ran, and tells ChangeHittable
	/// whether handlers must be removed first.
	/// </summary>
	private bool initialized = false;
	
	private void Start()
	{
		if (initialized == false)
		{
			Initialize();
		}
	}
	
	public void ChangeHittable(Hittable newHittable)
	{
		if(initialized)
		{
			Clean();
		}
		
		_hittableObject = newHittable;
		
		Initialize();
	}
	
	private void Initialize()
	{
		if(_hittableObject != null)
		{
			_hittableObject.HitPointHasChanged += OnHitPointChanged;
			_currentHp = _hittableObject.hitPointProperties.hitPoint;
			_maxHp = _hittableObject.hitPointProperties.maxHitPoint;
			
			_character = _hittableObject.GetComponent<Character>();
			if(_character != null)
			{
				_character.SomethingHappenToThisCharacter += DisableLifeBar;
			
				// This static event fires for every spawned character, so ResetLifeBar compares
				// the character before acting.
				SpawnPoint.characterIsSpawned += ResetLifeBar;
			}
			
		
			if (_foodRegenFeedback != null)
            {
				PassiveFoodRegenController.OnActivate += StartFoodRegenFeedback;
				PassiveFoodRegenController.OnDeactivate += StopFoodRegenFeedback;
				
				// OnActivate may already have fired before this subscription, so a regen that is
				// active now starts the feedback straight away.
				if(CavemenSingleton.PassiveFoodRegenController != null)
				{
					if(CavemenSingleton.PassiveFoodRegenController.IsActivate)
						StartFoodRegenFeedback();
				}
            }
		}
		initialized = true;
	}
	
	private void Clean()
	{
		if(_hittableObject != null)
		{
			_hittableObject.HitPointHasChanged -= OnHitPointChanged;
		}
		
			
		if(_character != null)
		{
			_character.SomethingHappenToThisCharacter -= DisableLifeBar;
			
			SpawnPoint.characterIsSpawned -= ResetLifeBar;
		}
		
		if (_foodRegenFeedback != null)
		{
			PassiveFoodRegenController.OnActivate -= StartFoodRegenFeedback;
			PassiveFoodRegenController.OnDeactivate -= StopFoodRegenFeedback;
		}
		
		initialized = false;
	}
	
	void OnDestroy()
	{
		Clean();
	}
		
	void Update()
	{
		if (_degatsBar != null && _loseHp)
		{
			// The drain rate scales with the size of the last change, e.g. going from 80 to 60 of
			// 100 hp with speed 1 drains 0.2 of fill per second.
			_degatsBar.fillAmount -= (_prevRatioHp - _ratioHp)*_damageSpeed*Time.deltaTime;
			
			// After a heal the damage bar is at or below the new hp fill, so it snaps to it on the
			// next frame.
			if(_degatsBar.fillAmount <= _hpBar.fillAmount)
			{
				_degatsBar.fillAmount = _hpBar.fillAmount;
				_loseHp = false;
			}
		}
	}
	
	private void OnHitPointChanged(Hittable obj)
	{
		// The previous value must be saved before the refresh, because _prevRatioHp and the extra
		// hook both read it.
		_prevHp = _currentHp;
		
		_currentHp = _hittableObject.hitPointProperties.hitPoint;
		_maxHp = _hittableObject.hitPointProperties.maxHitPoint;
		
		_hpBar.fillAmount = _ratioHp;
		
		if (_degatsBar != null)
		{
			_loseHp = true;
		}
		
		ExtraOnHitPointChanged(_prevHp, _currentHp);
	}
	
	protected virtual void ExtraOnHitPointChanged(int prevHp, int currentHp)
	{
	}
	
	private void DisableLifeBar(GameObject character, Character.ECharacterEventType eEvent)
	{
		// Other character events leave the bar visible.
		if (Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED == eEvent ||
			Character.ECharacterEventType.E_CHARACTER_EVENT_HAS_ARRIVED_END == eEvent)
		{
			_lifeBar.SetActive(false);
		}
	}
	
	private void ResetLifeBar(SpawnPoint spawn, Character charac)
	{
		if(_character == charac)
		{
			_maxHp = _hittableObject.hitPointProperties.maxHitPoint;
			// The bar is refilled to max directly rather than read from the hittable.
			_currentHp = _maxHp;
			
			_lifeBar.SetActive(true);
			_hpBar.fillAmount = _ratioHp;

			if (_degatsBar != null)
			{
				_degatsBar.fillAmount = _ratioHp;
			}

			// Only the UILabel on the first child TextStyleController found is hidden.
			TextStyleController textStyle = GetComponentInChildren<TextStyleController>();
			if (textStyle != null)
			{
				UILabel lab = textStyle.GetComponent<UILabel>();
				
				if (lab != null)
				{
					lab.enabled = false;
				}	
			}
			
		}
	}
	
	/// <summary>
	/// Starts feedback in Food Regen.
	/// </summary>
	private void StartFoodRegenFeedback()
	{
		if (_foodRegenFeedback != null &&
			!_foodRegenFeedback.Playing)
		{
			_foodRegenFeedback.StartFx();
		}
	}
	
	/// <summary>
	/// Stops feedback in Food Regen.
	/// </summary>
	private void StopFoodRegenFeedback()
	{
		if (_foodRegenFeedback != null &&
			_foodRegenFeedback.Playing)
		{
			_foodRegenFeedback.StopFx();
			_foodRegenFeedback.StopImmediate();
		}
	}
}
