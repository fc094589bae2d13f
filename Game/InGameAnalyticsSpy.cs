/*
 * Counts enemy kills and ammunition use during a mission, then turns the counts into stored totals
 * and analytics events. Start builds the SpiedEvent array and subscribes to static game events.
 * OnStartExitScene removes those subscriptions, and OnDestroy calls it if that has not already
 * happened. Each SpiedEvent reads its running total and unsent remainder from UserSettings when it
 * is created and adds to both on every increment. When the mission-finished event fires, it sends
 * one analytics event for each full step in the remainder and stores what is left together with
 * the total.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Game;

/// <summary>
/// Goes and spies values for analytics.
/// </summary>
public class InGameAnalyticsSpy : MonoBehaviour {
	
	/// <summary>
	/// Index of the rifle entry in _spiedValues; the seven kill entries take slots 0 to 6, so the
	/// weapon entries start at 7.
	/// </summary>
	private static readonly int
		_weaponFirstIndex = 7
	;
	
	private SpiedEvent[]
		_spiedValues
	;
	
	private bool
		_registeredOnExitScene
	;
	
	/// <summary>
	/// Must match the order of the weapon entries in Start, for example E_MORTAR maps to 7+2=9,
	/// which is "weaponMortar50AmmoUsed", and E_BOMBTRAIL maps to 14, the last of the 15 entries.
	/// </summary>
	private Dictionary<AbstractWeapon.EWeapon, int>
		_weaponToSpiedValuesIndex = new Dictionary<AbstractWeapon.EWeapon, int>() {
			{AbstractWeapon.EWeapon.E_SIMPLERIFLE, _weaponFirstIndex},
			{AbstractWeapon.EWeapon.E_SHOTGUN, _weaponFirstIndex+1},
			{AbstractWeapon.EWeapon.E_MORTAR, _weaponFirstIndex+2},
			{AbstractWeapon.EWeapon.E_GRENADE, _weaponFirstIndex+3},
			{AbstractWeapon.EWeapon.E_MACHINEGUN, _weaponFirstIndex+4},
			{AbstractWeapon.EWeapon.E_FLAMETHROWER, _weaponFirstIndex+5},
			{AbstractWeapon.EWeapon.E_NAPALM, _weaponFirstIndex+6},
			{AbstractWeapon.EWeapon.E_BOMBTRAIL, _weaponFirstIndex+7}
		}
	;
	
	/// <summary>
	/// TROOPER through CRATE take the values 0 to 6, in the same order as the first seven entries
	/// in Start, while OTHER is set to 42.
	/// </summary>
	private enum EHittableType {
		TROOPER = 0,
		RED_TROOPER,
		TANK,
		RED_TANK,
		CHICKEN,
		BUILDINGS,
		CRATE,
		// /!\
		OTHER = 42
	}
	
	private class SpiedEvent {
		private string
			_saveEntryNameForTotal
		;
		private int
			_currentTotalNumber
		;
		
		private string
			_saveEntryNameForAnalyticsRemainder
		;
		private int
			_currentAnalyticsRemainder
		;
		
		private bool
			_sendToAnalytics
		;
		private string
			_analyticsEventName
		;
		private int
			_analyticsSendindStep
		;
		
		/// <summary>
		/// With sending off, SendToAnalyticsAndSaveRemainder only stores values, and the step of
		/// 10000 is never used; a missing stored value starts at 0.
		/// </summary>
		public SpiedEvent(string eventName) {
			_sendToAnalytics = false;
			_saveEntryNameForTotal = "stats_" + eventName;
			_saveEntryNameForAnalyticsRemainder = "analyticsRemainder_" + eventName;
			_analyticsEventName = eventName;
			_analyticsSendindStep = 10000;
			
			if ( !UserSettings.Instance.GetStoredValue( EEnvDict.env_tekken, _saveEntryNameForAnalyticsRemainder, out _currentAnalyticsRemainder ) ) {
				_currentAnalyticsRemainder = 0;
			}
			if ( !UserSettings.Instance.GetStoredValue( EEnvDict.env_tekken, _saveEntryNameForTotal, out _currentTotalNumber ) ) {
				_currentTotalNumber = 0;
			}
		}
		
		public SpiedEvent(string eventName, int analyticsSendindStep) {
			_sendToAnalytics = true;
			_saveEntryNameForTotal = "stats_" + eventName;
			_saveEntryNameForAnalyticsRemainder = "analyticsRemainder_" + eventName;
			_analyticsEventName = eventName;
			_analyticsSendindStep = analyticsSendindStep;
			
			if ( !UserSettings.Instance.GetStoredValue( EEnvDict.env_tekken, _saveEntryNameForAnalyticsRemainder, out _currentAnalyticsRemainder ) ) {
				_currentAnalyticsRemainder = 0;
			}
			if ( !UserSettings.Instance.GetStoredValue( EEnvDict.env_tekken, _saveEntryNameForTotal, out _currentTotalNumber ) ) {
				_currentTotalNumber = 0;
			}
		}
		
		/// <summary>
		/// Example with a step of 100 and a remainder of 250: it logs 2 events and keeps 50 for the
		/// next mission. Both values are stored even when sending is off.
		/// </summary>
		public void SendToAnalyticsAndSaveRemainder() {
			if ( _sendToAnalytics ) {
				int analyticsSendingNumber = _currentAnalyticsRemainder / _analyticsSendindStep;
				_currentAnalyticsRemainder = _currentAnalyticsRemainder % _analyticsSendindStep;
				for( int i = 0; i < analyticsSendingNumber; ++i ) {
					Analytics.instance.LogEvent( _analyticsEventName, new Dictionary<string, string>() );
				}
			}
			UserSettings.Instance.SetStoredValue( EEnvDict.env_tekken, _saveEntryNameForAnalyticsRemainder, _currentAnalyticsRemainder );
			UserSettings.Instance.SetStoredValue( EEnvDict.env_tekken, _saveEntryNameForTotal, _currentTotalNumber );
		}
		
		public void IncrementValue(int addition) {
			_currentAnalyticsRemainder += addition;
			_currentTotalNumber += addition;
		}
		
		public void IncrementValue() {
			++_currentAnalyticsRemainder;
			++_currentTotalNumber;
		}
	}
	
	/// <summary>
	/// Only unsubscribes if OnStartExitScene has not already run, so the handlers are removed once.
	/// </summary>
	private void OnDestroy() {
		if ( _registeredOnExitScene ) {
			OnStartExitScene();
		}
	}
	
	private void Start() {
		_spiedValues = new SpiedEvent[] {
			new SpiedEvent( "killed100Troopers", 100 ),
			new SpiedEvent( "killed100RedTroopers", 100 ),
			new SpiedEvent( "killed10Tanks", 10 ),
			new SpiedEvent( "killed10RedTanks", 10 ),
			new SpiedEvent( "killed10Chickens", 10 ),
			new SpiedEvent( "killed5Buildings", 5 ),
			new SpiedEvent( "killed100Crates", 100 ),
			new SpiedEvent( "weaponRifle200AmmoUsed", 200 ),
			new SpiedEvent( "weaponShotgun100AmmoUsed", 100 ),
			new SpiedEvent( "weaponMortar50AmmoUsed", 50 ),
			new SpiedEvent( "weaponGrenade100AmmoUsed", 100 ),
			new SpiedEvent( "weaponMachineGun500AmmoUsed", 500 ),
			new SpiedEvent( "weaponFlameThrower500AmmoUsed", 500 ),
			new SpiedEvent( "weaponNapalm100AmmoUsed", 100 ),
			new SpiedEvent( "weaponBombTrail100AmmoUsed", 100 )
		};
		
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
		
		// Sending and saving happen only through this event; OnStartExitScene unsubscribes without
		// saving anything.
		WaveManager.MissionHasReallyFinishedEarlyEvent += SendResultsToAnalytics;
		
		AbstractWeapon.weaponUsedAmmo += OnWeaponUseAmmo;
		Hittable.onHittableDiedGlobalEvent += OnHittableDied;
	}
	
	private void OnStartExitScene() {
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
		
		WaveManager.MissionHasReallyFinishedEarlyEvent -= SendResultsToAnalytics;
		
		AbstractWeapon.weaponUsedAmmo -= OnWeaponUseAmmo;
		Hittable.onHittableDiedGlobalEvent -= OnHittableDied;
	}
	
	/// <summary>
	/// A weapon missing from the dictionary is logged as an error and not counted.
	/// </summary>
	private void OnWeaponUseAmmo(AbstractWeapon.EWeapon eWeapon) {
		if ( _weaponToSpiedValuesIndex.ContainsKey( eWeapon ) ) {
			_spiedValues[_weaponToSpiedValuesIndex[eWeapon]].IncrementValue();
		}
		else {
			Debug.LogError( "[InGameAnalyticsSpy] Unknown weapon " + eWeapon );
		}
	}
	
	private void OnHittableDied(Hittable obj) {
		
	}
	
	/// <summary>
	/// isVictory and difficulty are ignored; every entry is sent and saved the same way.
	/// </summary>
	private void SendResultsToAnalytics(bool isVictory, WaveManager.EDifficulty difficulty) {
		foreach( SpiedEvent value in _spiedValues ) {
			value.SendToAnalyticsAndSaveRemainder();
		}
	}
}
