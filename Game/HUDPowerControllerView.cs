using System;
using UnityEngine;

/// <summary>
/// HUD display of a power controller.
/// </summary>
public class HUDPowerControllerView : MonoBehaviour
{
	/// <summary>
	/// GUI element that display the duration timer of the current power.
	/// </summary>
	[SerializeField]
	private UIFilledSprite _durationTimer;
	
	/// <summary>
	/// GUI element that display the global cooldown of the power.
	/// </summary>
	[SerializeField]
	private UIFilledSprite _globalCountdown;
	
	/// <summary>
	/// True once the global cooldown is full and the ready event has been raised.
	/// </summary>
	private bool _globalCoooldownUp = false;
	
	/// <summary>
	/// True once the power timer reached 10 and the event has been raised.
	/// </summary>
	private bool _powerCooldown10Raised = false;
	
	/// <summary>
	/// GUI element that display the feedback when changing power.
	/// </summary>
	[SerializeField]
	private UIFilledSprite _feedbackBlocked;
	
	/// <summary>
	/// GUI element that display the glow when changing power.
	/// </summary>
	[SerializeField]
	private TweenAlpha _glowBlocked;
	
	/// <summary>
	/// Ammount of duration to end to begin to blink.
	/// </summary>
	[SerializeField]
	private int _durationLimitPercentage;
	
	/// <summary>
	/// Durations of the glow which blinks.
	/// </summary>
	[SerializeField]
	private float _blinkStartDuration = 2.0f;
	
	/// <summary>
	/// The _blink end duration.
	/// </summary>
	[SerializeField]
	private float _blinkEndDuration = 0.5f;
	
	/// <summary>
	/// Accerelation of the blink.
	/// </summary>
	[SerializeField]
	private float _blinkAcceleration = 0.3f;
		
	/// <summary>
	/// It the duration is blinking.
	/// </summary>
	private bool _blinkIsPlaying = false;
	/// <summary>
	/// Durations of the glow which blinks.
	/// </summary>
	private float _blinkCurrentDuration;
	
	/// <summary>
	/// if the blink is paused.
	/// </summary>
	private bool _blinkIsPaused = false;
	
	/// <summary>
	/// if the blink is freezed.
	/// </summary>
	private bool _blinkIsFreezed = false;
	
	/// <summary>
	/// The _hud in game controller.
	/// </summary>
	[SerializeField]
	private HUDInGameController _hudInGameController;
	
	/// <summary>
	/// Controller of the power to display
	/// </summary>
	private PowerController _powerController = null;
	
	/// <summary>
	/// The glow.
	/// </summary>
	private TweenColor _glow;
	
	
	/// <summary>
	/// The card danger sound feedback.
	/// </summary>
	[SerializeField]
	private SimpleFx _cardDanger;
	
	
	/// <summary>
	/// Passive Feedback.
	/// </summary>
	[SerializeField]
	private SimpleFx _passiveFeedback;
	
	/// <summary>
	/// True if power card timer has to be updated.
	/// </summary>
	[SerializeField]
	private bool _updatable = true;



    /// <summary>
    /// Callback to say that the current power is quite ready.
    /// </summary>
    public static event Action PowerCooldownReached10;

    /// <summary>
    /// Callback to say that the global power is ready.
    /// </summary>
    public static event Action GlobalPowerReady;
    
    public UIFilledSprite DurationTimer 
    {
    	get { return _durationTimer; }
    }
    
    #region MonoBehaviour implementation
    void Awake()
    {
        PassiveBoostController.OnActivate += ActivatePassiveFeedback;
        PassiveBoostController.OnDeactivate += DeactivatePassiveFeedback;
        
    	PowerController.ResetCooldownPowers += ResetDurationTimer;
    }
    
	private void OnDestroy()
	{
		InternalDeactivatePassiveFB();
		PowerController.ResetCooldownPowers -= ResetDurationTimer;
		
        PassiveBoostController.OnActivate -= ActivatePassiveFeedback;
        PassiveBoostController.OnDeactivate -= DeactivatePassiveFeedback;   

        _hudInGameController.OnChangeSelectionEvent -= PauseBlink;


        if (CavemenSingleton.LongerPowerTokenManager)
        {
            CavemenSingleton.LongerPowerTokenManager.OnPowerTimerBlocked -= DurationBlocked;
            CavemenSingleton.LongerPowerTokenManager.OnPowerTimerBlockEnd -= DurationRestart;
        }
}
    #endregion
    #region Internal manager
    void Start()
    {
        CavemenSingleton.LongerPowerTokenManager.OnPowerTimerBlocked += DurationBlocked;
        CavemenSingleton.LongerPowerTokenManager.OnPowerTimerBlockEnd += DurationRestart;

        if(_feedbackBlocked != null)
        {
            _feedbackBlocked.gameObject.SetActive(false);
        }
        
        if(_glowBlocked != null)
        {
        	_glowBlocked.gameObject.SetActive(false);
        }
        
      	_hudInGameController.OnChangeSelectionEvent += PauseBlink;
        
        _glow = GetComponentInChildren<TweenColor>();
        
        _glow.callWhenFinished = "Blink";
    }
    
    void Update()
    {
    	if( _powerController == null || _updatable == false)
    		return;
    		
		if(_globalCountdown != null)
		{
    		float ratio = _powerController.GetCooldownRatio(PowerController.EPowerType.E_GLOBAL);
    	
       		_globalCountdown.fillAmount = ratio;
       	
       		if (GlobalPowerReady != null && ratio >= 1.0f && _globalCoooldownUp == false)
       		{
       			GlobalPowerReady();
       			_globalCoooldownUp = true;
       		}
       	
       		if (ratio < 1.0f)
       		{
       			_globalCoooldownUp = false;
       		}
		}
		
		if (_durationTimer != null)
		{
		    if (_powerController.CardRarity != PowerCard.ERarity.ELITE &&
				!gameObject.name.Equals("PowerTopCard"))
			{
				float ratio = _powerController.GetPowerTimerRatio();
				
				_durationTimer.fillAmount = ratio;
				
				if (ratio == 0)
				{
					_glow.callWhenFinished = null;
				}
			}
			else
			{
				_durationTimer.fillAmount = 0.0f;
			}
		
			if (!_blinkIsPlaying && _durationTimer.fillAmount >= _durationLimitPercentage / 100.0f)
			{
				Blink();
				
				if (_cardDanger != null)
				{
					_cardDanger.StartFx();
				}
				else
				{
					Debug.LogWarning("Sound _cardDanger is null");
				}
				
				_blinkCurrentDuration = _blinkStartDuration;
				_blinkIsPlaying = true;

				_glow.callWhenFinished = "Blink";
			}
			
			if (PowerCooldownReached10 != null && _powerController.GetPowerTimer() >= 10 && _powerCooldown10Raised == false)
			{
				PowerCooldownReached10();
				_powerCooldown10Raised = true;
			}
			
			if (_powerController.GetPowerTimer() < 10)
			{
				_powerCooldown10Raised = false;
			}
		}
    }
    
	#endregion
	
	/// <summary>
	/// Update the GUI element that display the power 
	/// </summary>
	public void SetController(PowerController powerController)
	{
		_powerController = powerController;
		
		_durationTimer.fillAmount = 0.0f;
		_globalCountdown.fillAmount = 0.0f;

		if(_updatable == false)
		{
			_durationTimer.enabled = false;
			_globalCountdown.enabled = false;
		}
		else
		{
			_durationTimer.enabled = true;
			_globalCountdown.enabled = true;
		}
		
		if(_glow != null)
		{
			ResetDurationTimer();
		}

		InternalDeactivatePassiveFB();

		int numberBoost = PowerController.BoostNumberByType[_powerController.Card.EffectType];

		
		for (int i = 0; i < numberBoost; i++) 
		{
			InternalActivatePassiveFB();
		}
		
		if(powerController.CardRarity == PowerCard.ERarity.ELITE)
		{
			DurationRestart(true);
		}
	}
	
	/// <summary>
	/// On change power
	/// Reset Duration timer
	/// </summary>
	private void ResetDurationTimer()
	{
		//reset the glow
		_glow.duration = _blinkStartDuration;
		_glow.Reset();
		_glow.callWhenFinished = null;
		
		_blinkIsPlaying = false;
		_blinkIsPaused = false;
		_blinkIsFreezed = false;
	}
	
	/// <summary>
	/// Raises the blocked event.
	/// </summary>
	private void DurationBlocked()
	{
		if( _powerController == null || _updatable == false)
    		return;

		if(_powerController.CardRarity == PowerCard.ERarity.ELITE)
			return; 

		_feedbackBlocked.gameObject.SetActive(true);
		_feedbackBlocked.fillAmount = 1.0f - _durationTimer.fillAmount;
		
		if(_glowBlocked != null)
		{
			_glowBlocked.gameObject.SetActive(true);
			_glowBlocked.Play(true);
		}
		
		if (_blinkIsPlaying)
		{
			_glow.callWhenFinished = null;
			_blinkIsFreezed = true;
		}
	}
	
	/// <summary>
	/// Raises the restart event.
	/// </summary>
	private void DurationRestart()
	{
		DurationRestart(false);
	}

	/// <summary>
	/// Duration restart.
	/// </summary>
	/// <param name='force'>
	/// Force parameter.
	/// </param>
	private void DurationRestart(bool force)
	{
		if( _powerController == null || _updatable == false)
		    return;
		
		
		if(_powerController.CardRarity == PowerCard.ERarity.ELITE && !force)
		{
			return;
		}
		
		_feedbackBlocked.gameObject.SetActive(false);

		if (_blinkIsFreezed && _blinkIsPlaying && !_blinkIsPaused)
		{
			_glow.callWhenFinished = "Blink";
			Blink();
		
			if (_cardDanger != null)
			{
				_cardDanger.StartFx();
			}
			else
			{
				Debug.LogWarning("Sound _cardDanger is null");
			}
		}
		
		_blinkIsFreezed = false;
		
		if(_glowBlocked != null)
		{
			_glowBlocked.Reset();
			_glowBlocked.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Blink the feedback while last seconds.
	/// </summary>
	private void Blink()
	{
		if (_glow != null)
		{
			_glow.duration = _blinkCurrentDuration;
			_glow.Reset();
			_glow.Play(true);
		}
		
		if (_blinkCurrentDuration >= _blinkEndDuration)
		{
			_blinkCurrentDuration -= _blinkAcceleration;
			_blinkCurrentDuration = Mathf.Clamp(_blinkCurrentDuration, _blinkEndDuration, _blinkStartDuration);
		}
	}
	
	/// <summary>
	/// Pauses the blink.
	/// </summary>
	/// <param name='powerCardView'>
	/// Card view.
	/// </param>
	private void PauseBlink(HUDPowerCardView powerCardView)
	{
		//if the blink is playing and not paused pause it
		if (_blinkIsPlaying && !_blinkIsPaused)
		{
			_glow.callWhenFinished = null;
			_blinkIsPaused = true;
		}
		
		//if the panel is selected and iPause unpause it
		if (GetComponent<HUDPowerCardView>() == powerCardView && _blinkIsPlaying && _blinkIsPaused && !_blinkIsFreezed)
		{
			_glow.callWhenFinished = "Blink";
			Blink();
			_blinkIsPaused = false;

			if (_cardDanger != null)
			{
				_cardDanger.StartFx();
			}
			else
			{
				Debug.LogWarning("Sound _cardDanger is null");
			}
		}
		
		//if the panel is selected and iPause unpause it but its freezed
		else if (GetComponent<HUDPowerCardView>() == powerCardView && _blinkIsPlaying && _blinkIsPaused && _blinkIsFreezed)
		{
			_glow.callWhenFinished = "Blink";
			_blinkIsPaused = false;
		}
	}
	
	
	
	
	/// <summary>
	/// Setter when passive activate.
	/// Active feedback.
	/// </summary>
	/// <param name='effectToBoost'>
	/// Effect type boosted by the passive.
	/// </param>
	public void ActivatePassiveFeedback(PowerCard.EEffectType effectToBoost)
	{
		if (_powerController == null)
		{
			return;
		}
		
		if (effectToBoost != _powerController.Card.EffectType)
		{
			return;
		}
		
		InternalActivatePassiveFB();
	}
	
	/// <summary>
	/// Activates the passive FB.
	/// </summary>
	private void InternalActivatePassiveFB()
	{
		if (_passiveFeedback != null &&
		    !_passiveFeedback.Playing)
		{
			_passiveFeedback.StartFx();
		}
	}
	
	/// <summary>
	/// Setter when passive deactivate.
	/// Deactive feedback.
	/// </summary>
	/// <param name='effectToBoost'>
	/// Effect type boosted by the passive.
	/// </param>
	public void DeactivatePassiveFeedback(PowerCard.EEffectType effectToBoost)
	{
		if (_powerController == null)
		{
			return;
		}
		
		if (effectToBoost != _powerController.Card.EffectType)
		{
			return;
		}
		
		InternalDeactivatePassiveFB();
	}
	
	/// <summary>
	/// Internal the deactivate passive FB.
	/// </summary>
	private void InternalDeactivatePassiveFB()
	{
		if (_passiveFeedback != null &&
		    _passiveFeedback.Playing)
		{
			_passiveFeedback.StopFx();
			_passiveFeedback.StopImmediate();
		}
	}
}
