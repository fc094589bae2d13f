/*
 * Tracks the five-day login streak in stored user settings. Reading TodayGiftAvailable runs the
 * whole check. It compares the stored last visit with now, resets the streak after a missed day,
 * and always stores now as the new last visit. If the day is new and the tutorial has ended, it
 * also advances CurrentDay. Because the visit is stored on every read, a second read on the same
 * day returns false.
 */
using System;
using UnityEngine;
using Valbezo.Game;

public class DailyGiftManager {
	private DailyGiftManager(){}
	
	private static DailyGiftManager _instance = null;
	public static DailyGiftManager Instance {
		get{
			if(_instance == null)
				_instance = new DailyGiftManager();
			return _instance;
		}
	}
	
	private int _currentDay;
	private bool _isADailyGift;
	private bool _sameDay;
	/// <summary>
	/// Starts true so that the streak is not reset when no last date has been stored.
	/// </summary>
	private bool _consecutiveDay = true;
	
	public int CurrentDay{get{return _currentDay;}}
	
	public bool TodayGiftAvailable{
		get{
			InitDailyGift();
			return _isADailyGift;
		}
	}
	
	private void InitDailyGift(){
		_isADailyGift = false;
		CheckDayOK();
		if(!_consecutiveDay){
			ResetSettings();
		}
		bool tutorialEnded = false;
		UserSettings.Instance.GetStoredValue (EEnvDict.Player, "TutorialEnded", out tutorialEnded);
		if(!_sameDay && tutorialEnded){
			_isADailyGift = true;
			FindCurrentDay();
		}
	}
	
	private void ResetSettings() {
        _currentDay = 0;
        _sameDay = false;
        _consecutiveDay = true;
        UserSettings.Instance.SetStoredValue(EEnvDict.Global, "CurrentDay", 0);
    }
	
	private void FindCurrentDay(){
		bool found = UserSettings.Instance.GetStoredValue(EEnvDict.Global, "CurrentDay", out _currentDay);
		// The day advances from 1 to 5 and then stays at 5: a missing or zero value gives 1, 4
		// gives 5, and 5 stays 5.
		if(!found || _currentDay == 0){
			_currentDay = 1;
		}else if(_currentDay != 5){
			_currentDay++;
		}
		UserSettings.Instance.SetStoredValue (EEnvDict.Global, "CurrentDay", _currentDay);
	}
	
	private void CheckDayOK(){
		string lastDateCameString;
		bool lastDateCameFound = UserSettings.Instance.GetStoredValue(EEnvDict.Global, "LastDate", out lastDateCameString);
		// The last date is stored as the DateTime.ToBinary value in text. An absent, empty or
		// unparsable value leaves the same-day and consecutive flags unchanged.
		if(lastDateCameFound && lastDateCameString != string.Empty){
			long lastDateCameBinaries = 0;
			if(long.TryParse(lastDateCameString, out lastDateCameBinaries)){
			
				DateTime todayDate = System.DateTime.Now;
				DateTime lastDateCame = DateTime.FromBinary(lastDateCameBinaries);
				
				IsSameDay(lastDateCame, todayDate);
				IsConsecutiveDay(lastDateCame, todayDate);
			}
		}
        // Written whether or not a previous date was found, then persisted with Synchronize.
        UserSettings.Instance.SetStoredValue(EEnvDict.Global, "LastDate", DateTime.Now.ToBinary().ToString());
		UserSettings.Instance.Synchronize();
	}
	
	private void IsSameDay(DateTime lastDateCame, DateTime todayDate){
		_sameDay = lastDateCame.Date == todayDate.Date;
	}
	
	private void IsConsecutiveDay(DateTime lastDateCame, DateTime todayDate){
		DateTime lastPotentialDay = lastDateCame.Add(new TimeSpan(1, 0, 0, 0));
		// A visit counts as consecutive on the same calendar day or the next one. A last visit
		// late one evening makes any time on the following calendar day consecutive, while a visit
		// two days later resets the streak.
		_consecutiveDay = _sameDay || todayDate.Date == lastPotentialDay.Date;
	}
}
