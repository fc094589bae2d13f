/*
 * Shows one-time tutorial popups and registers itself as the global tutorial manager. Each
 * tutorial key not yet marked done in transient user settings gets a handler on a game event. That
 * handler shows the controller with the matching Name, marks the key done, raises OnFinishTuto and
 * unsubscribes. The duration tutorial also waits for every popup to close, after which Update
 * counts 10 s of in-game time before the area attack tutorial. Controllers are components on the
 * same object, and the first one found is the start tutorial shown in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo.Game;

public class TutoPopupsManager : MonoBehaviour {

	#region Private Members
	
	private TutoPopupsController[] _tutoPopupsControllers = null;
	
	private Dictionary<string,TutoPopupsController> _tutoPopupsControllersById = null;
	
	private TutoPopupsController _currentController = null;
	
	private bool _shouldLaunchTutoArea = false;
	
	private float _timeBeforeTutoArea = 0;
	
	#endregion
	
	
	
	#region Public Members
	
	/// <summary>
	/// Raised with the tutorial key each time a tutorial is marked done.
	/// </summary>
	public static System.Action<string> OnFinishTuto;
	
	#endregion
	
	
	
	#region Unity Methods
	
	private void Awake()
	{
		CavemenSingleton.TutoPopupsManager = this;
	}
	
	private void Destroy()
	{
		// Clears the global reference set in Awake.
		CavemenSingleton.TutoPopupsManager = null;
	}
	
	private void OnDestroy()
	{
		Destroy();
	}

	private void OnEnable()
	{
		if(ShouldLaunchTuto("TutoDuration"))
		{
			_hasSubscribeDuration = true;
			HUDPowerControllerView.PowerCooldownReached10 += LaunchTutoLimitedDuration;
		}
		
		if(ShouldLaunchTuto("TutoGlobalAttack"))
		{
			_hasSubscribeGlobal = true;
			HUDPowerControllerView.GlobalPowerReady += LaunchTutoGlobalAttack;
		}
		
		if(ShouldLaunchTuto("TutoLoot"))
		{
			_hasSubscribeDropLoot = true;
			LootablePowerCardController.OnDroppedEvent += LaunchTutoCardDrop;
		}

		// The deck manager may not exist yet in OnEnable, so Start tries this subscription again.
		// The flag keeps the handler from being added twice.
		if( !_hasSubscribeConsum && ShouldLaunchTuto("TutoConsumable") && CavemenSingleton.DeckManager != null)
		{
			_hasSubscribeConsum = true;
			CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer += LaunchTutoConsumableCard;
		}
	}
	
	private void OnDisable()
	{
		if(_hasSubscribeDuration)
		{
			_hasSubscribeDuration = false;
			HUDPowerControllerView.PowerCooldownReached10 -= LaunchTutoLimitedDuration;
		}
		
		if(_hasSubscribeGlobal)
		{
			_hasSubscribeGlobal = false;
			HUDPowerControllerView.GlobalPowerReady -= LaunchTutoGlobalAttack;
		}
		
		if(_hasSubscribeDropLoot)
		{
			_hasSubscribeDropLoot = false;
			LootablePowerCardController.OnDroppedEvent -= LaunchTutoCardDrop;
		}
		
		if(_hasSubscribeConsum)
		{
			_hasSubscribeConsum = false;
			CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer -= LaunchTutoConsumableCard;
		}
	}
	
	
	private void Start()
	{
		if( !_hasSubscribeConsum && ShouldLaunchTuto("TutoConsumable") )
		{
			_hasSubscribeConsum = true;
			CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer += LaunchTutoConsumableCard;
		}

		_tutoPopupsControllers = GetComponents<TutoPopupsController>();
		_tutoPopupsControllersById = new Dictionary<string,TutoPopupsController>();
		
		// The first controller found becomes the current controller and is also the one shown for
		// TutoStart.
		_currentController = _tutoPopupsControllers[0];
		
		foreach(var controller in _tutoPopupsControllers)
		{
			// Add throws if two controllers share a Name.
			_tutoPopupsControllersById.Add(controller.Name,controller);
		}
		
		if(ShouldLaunchTuto("TutoStart"))
		{
			LaunchTuto(_tutoPopupsControllers[0].Name);
		}
	}
	
	#endregion
	
	bool ShouldLaunchTuto(string tuto)
	{
		bool shouldLaunch;
		// Returns true when the key was never stored or was stored false. FinishTuto stores true,
		// so each tutorial is launched only once.
		return !UserSettings.Instance.GetStoredValue(EEnvDict.Transient,tuto,out shouldLaunch) || !shouldLaunch;
	}
	
	void FinishTuto(string tuto)
	{
		UserSettings.Instance.SetStoredValue(EEnvDict.Transient, tuto, true);
		
		if(OnFinishTuto != null)
		{
			OnFinishTuto(tuto);
		}
	}
	
	#region Public Methods
	
	public TutoPopupsController CurrentTutoController 
	{
		get
		{
			return _currentController;
		}
	}
	
	#endregion
	
	#region Private Methods
	
	private void LaunchTuto(int index)
	{
		_currentController = _tutoPopupsControllers[index];
		_tutoPopupsControllers[index].ShowPopup();
		// This overload marks the tutorial done under the object's name rather than the
		// controller's Name.
		FinishTuto(_tutoPopupsControllers[index].name);
	}
	
	private void LaunchTuto(string name)
	{
		// The indexer throws if no controller has that Name.
		_currentController = _tutoPopupsControllersById[name];
		_tutoPopupsControllersById[name].ShowPopup();
		FinishTuto(name);
	}
	
	#endregion


	#region Conditions for Tutos
	
	private bool _hasSubscribeDuration = false;
	private void LaunchTutoLimitedDuration()
	{
		LaunchTuto("TutoDuration");
		
		_hasSubscribeDuration = false;
		HUDPowerControllerView.PowerCooldownReached10 -= LaunchTutoLimitedDuration;
		
		// After the duration tutorial, the area tutorial is armed only once all popups have
		// finished.
		NotificationsManager.AllPopupAreFinished += LaunchTutoAreaAttack;
	}
	
	private void LaunchTutoAreaAttack()
	{
		_shouldLaunchTutoArea = true;
		NotificationsManager.AllPopupAreFinished -= LaunchTutoAreaAttack;
	}
	
	private bool _hasSubscribeGlobal  = false;
	private void LaunchTutoGlobalAttack()
	{
		_hasSubscribeGlobal = false;
		LaunchTuto("TutoGlobalAttack");
		
		HUDPowerControllerView.GlobalPowerReady -= LaunchTutoGlobalAttack;
	}
	
	private bool _hasSubscribeDropLoot = false;
	private void LaunchTutoCardDrop(LootablePowerCardController sender)
	{
		_hasSubscribeDropLoot = false;
		LaunchTuto("TutoLoot");
		
		LootablePowerCardController.OnDroppedEvent -= LaunchTutoCardDrop;
	}
	
	private bool _hasSubscribeConsum = false;
	private void LaunchTutoConsumableCard(bool hasPreviousTopCard)
	{
		// Only a consumable power or passive top card triggers the tutorial. Any other top card
		// leaves the handler subscribed for the next change.
		if( (CavemenSingleton.DeckManager.TopCard is PowerCard && (CavemenSingleton.DeckManager.TopCard as PowerCard).UniqueUse) ||
			(CavemenSingleton.DeckManager.TopCard is PassiveCard && (CavemenSingleton.DeckManager.TopCard as PassiveCard).UniqueUse) )
		{
			_hasSubscribeConsum = false;
			LaunchTuto("TutoConsumable");
			CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer -= LaunchTutoConsumableCard;
		}
	}
	
	private void Update()
	{
		// Time counts only while in game, and the flag is cleared when the tutorial fires, so it
		// launches once.
		if( _shouldLaunchTutoArea && CavemenSingleton.InGameFlow.InGame )
		{
			_timeBeforeTutoArea += Time.deltaTime;
			
			if(_timeBeforeTutoArea >= 10f)
			{
				_shouldLaunchTutoArea = false;
				LaunchTuto("TutoAreaAttack");
			}
		}
	}
	
	#endregion
}
