/*
 * Holds the one in-memory copy of the player's save data and routes all reads and writes through
 * typed getters and setters grouped by EEnvDict. Each setter marks the data as changed and raises
 * EventValueHasChanged, and Save writes to local storage only when something changed since the
 * last save. The constructor loads local data first. When the platform plugin and build variable
 * allow it, the constructor also creates and initializes a cloud driver; without one, the cloud
 * save, load and conflict methods report NoDriver through their callback. A successful cloud load
 * swaps in a new data object and raises OnUserSettingsReloaded.
 */
using Valbezo;
using UnityEngine;

namespace Valbezo.Game
{
    /// <summary>
	/// UserSettings singleton class proposes read/write property methods. 
	/// Use to store user game save data.
	/// Has implicit instantiation.
	/// </summary>
	public class UserSettings
	{
		private static UserSettings _instance = null;
		public static UserSettings Instance
		{
			get
			{
				if(_instance == null)
					_instance = new UserSettings();
				
				return _instance;
			}
		}

		/// <summary>
		/// The object inside this wrapper is replaced by Load and by a cloud load that returns a
		/// state, so a group dictionary fetched earlier keeps pointing at the old data.
		/// </summary>
		private SaveDataReadWriteWrapper _saveDataRWWrapper;
		/// <summary>
		/// Hands out the same wrapper typed as read-only, so callers see the live data, not a copy.
		/// </summary>
		public SaveDataReadOnlyWrapper SaveDataWrapper
		{
			get
			{
				return _saveDataRWWrapper;
			}
		}
		private ICloudProvider _cloudDriver;

		// Constructor
		public UserSettings()
		{
			// Init save object
			_saveDataRWWrapper = new SaveDataReadWriteWrapper(new SaveData());

			// Load
			try
			{
				// Load needs the wrapper created just above because it assigns the loaded object
				// into it. If Load throws, the error is only logged and resLoadInfo keeps its
				// default value.
				resLoadInfo = Load();

				if(resLoadInfo != ESaveValbezoError.NoError)
				{
					ValbezoDebug.Log("[Save] Could not load saved data. Returned error is: " + resLoadInfo.ToString());
				}
			}
			catch(System.Exception e)
			{
				ValbezoDebug.LogError("[Save] Load failed : " + e.Message);
			}

			// Instantiate cloud provider driver if available
			if(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice") &&
			   BuildConfigVariables.Instance.GetVariableAsBool("valbezo.googleplaygameservice.cloud.available"))
			{
				ValbezoDebug.Log("[UserSettings] Google Cloud Save enabled");
				_cloudDriver = new DistantSaveCloudAndroid();
			}

			// Init cloud driver
			if(_cloudDriver == null)
			{
				ValbezoDebug.Log("[UserSettings] Cloud save feature not enabled");
			}
			else
			{
				_cloudDriver.Initialize();
			}
		}

        public delegate void EnvValueHasChangedCallBack(string key, object newvalue);
		
		/// <summary>
		/// The event is triggered when the value has been changed to hookup events
		/// </summary>
        public static event EnvValueHasChangedCallBack EventValueHasChanged;

        public static event System.Action OnUserSettingsReloaded;

		/// <summary>
		/// Dirty flag: every SetStoredValue overload sets it and Save clears it. Nothing else
		/// touches it, so Load and a cloud load leave it as it was.
		/// </summary>
		private bool changeDone;
		private ESaveValbezoError resLoadInfo;
		public ESaveValbezoError ResLoadInfo
		{
			get
			{
				return resLoadInfo;
			}
		}

		[System.Obsolete ("Use Save instead")]
		public ESaveValbezoError Synchronize()
		{
			return Save();
		}

		/// <summary>
		/// Clears the flag and stamps saveTime through the wrapper directly, so the stamp neither
		/// re-marks the data nor raises EventValueHasChanged. With no pending change it returns
		/// NoError without writing. If the write fails, the flag is set again, so the next Save
		/// writes again.
		/// </summary>
		public ESaveValbezoError Save()
		{
			if(changeDone)
			{
				changeDone = false;
				_saveDataRWWrapper.SetStoredValue(EEnvDict.Version, "saveTime", System.DateTime.Now);
				
				ESaveValbezoError res = UserSettingsSerialization.Save<SaveData>(_saveDataRWWrapper.SaveDataObject);
				if(res != ESaveValbezoError.NoError)
				{
					changeDone = true;
				}
				return res;
			}
			return ESaveValbezoError.NoError;
		}

		/// <summary>
		/// The savedOnCloud and saveTime stamps go through the wrapper without setting the dirty
		/// flag, so a following local Save skips them unless something else changed.
		/// </summary>
		public void SaveOnCloud(System.Action<EValbezoCloudError> onStateSaved, System.Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict)	// onStateSaved on State Saved callback, onStateConflict op State Conflict callback (current, distant)
		{
			ValbezoDebug.Log( "[UserSettings] SaveOnCloud" );

            if(_cloudDriver != null)
            {
				_saveDataRWWrapper.SetStoredValue(EEnvDict.Version, "savedOnCloud", true);
				_saveDataRWWrapper.SetStoredValue(EEnvDict.Version, "saveTime", System.DateTime.Now);
				
				_cloudDriver.Save(_saveDataRWWrapper.SaveDataObject, onStateSaved, onStateConflict);
            }
			else if(onStateSaved != null)
			{
				onStateSaved(EValbezoCloudError.NoDriver);
			}
		}

		/// <summary>
		/// Passes the caller's chosen state to the driver as given; nothing here copies it into the
		/// local data.
		/// </summary>
		public void ResolveCloudConflict(SaveDataReadOnlyWrapper resolvedState, AConflictIdentity conflictIdentity, System.Action<EValbezoCloudError> onStateSaved, System.Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict)	// onStateSaved on State Saved callback, onStateConflict op State Conflict callback (current, distant)
		{
			ValbezoDebug.Log( "[UserSettings] ResolveCloudConflict" );

            if(_cloudDriver != null)
            {
				_cloudDriver.ResolveConflict(resolvedState.SaveDataObject, conflictIdentity, onStateSaved, onStateConflict);
            }
			else if(onStateSaved != null)
			{
				onStateSaved(EValbezoCloudError.NoDriver);
			}
		}

		[System.Obsolete("Use Load instead")]
		public ESaveValbezoError Restore()
		{
			return Load();
		}
		
		/// <summary>
		/// Always replaces the current data object, even when loading fails, so a failed load
		/// leaves the session with the SaveData created here or whatever the serializer put into
		/// it.
		/// </summary>
		public ESaveValbezoError Load()
		{
			SaveData save = new SaveData();

			ESaveValbezoError result = UserSettingsSerialization.Load<SaveData>(ref save);

			_saveDataRWWrapper.SaveDataObject = save;

			return result;
		}

		public void LoadFromCloud(System.Action<EValbezoCloudError> onStateLoaded, System.Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict)
		{
			ValbezoDebug.Log( "[UserSettings] LoadFromCloud" );

			if(_cloudDriver != null)
			{
				// A null state becomes UnknownError even if the driver reported success. The
				// caller's callback runs before the reload event, and the event fires only when
				// the final status is NoError.
				_cloudDriver.GetDistantSave( ((EValbezoCloudError status, SaveDataReadOnlyWrapper obj) => {

					// First reload state
					if(obj != null)
					{
                        ValbezoDebug.Log( "[UserSettings] LoadFromCloud - new state from cloud, reloading save..." + obj.ToString() );
                        _saveDataRWWrapper.SaveDataObject = obj.SaveDataObject;
					}
					else
					{
						status = EValbezoCloudError.UnknownError;
					}

					// Then call
					if(onStateLoaded != null)
					{
						onStateLoaded(status);
					}

					if((status == EValbezoCloudError.NoError) && (OnUserSettingsReloaded != null))
					{
						OnUserSettingsReloaded();
					}
				} ), onStateConflict );
			}
			else if(onStateLoaded != null)
			{
				onStateLoaded(EValbezoCloudError.NoDriver);
			}
		}

		public void GetEnvironnementDict(EEnvDict env, out System.Collections.Generic.Dictionary<string, object> dict)
		{
			_saveDataRWWrapper.GetEnvironnementDict(env, out dict);
		}
		
		/// <summary>
		/// All overloads follow one pattern: mark dirty, store through the wrapper, then raise the
		/// event with the key and value, even when the value equals the old one.
		/// </summary>
		public void SetStoredValue(EEnvDict env, string key, string val)
		{
			changeDone = true;
			_saveDataRWWrapper.SetStoredValue(env, key, val);
			if(EventValueHasChanged != null)
			{
				EventValueHasChanged(key, val);
			}
		}
		public void SetStoredValue(EEnvDict env, string key, Vector3 val)
		{
			changeDone = true;
			_saveDataRWWrapper.SetStoredValue(env, key, val);
			
			// The wrapper builds its own Vector3Serializable for storage. This separate copy is
			// what listeners receive, so they get a Vector3Serializable rather than a Vector3.
			Vector3Serializable v = new Vector3Serializable();
			v.x = val.x;
			v.y = val.y;
			v.z = val.z;
			if(EventValueHasChanged != null)
				EventValueHasChanged(key, v);
		}
		public void SetStoredValue(EEnvDict env, string key, float val)
		{
			changeDone = true;
			_saveDataRWWrapper.SetStoredValue(env, key, val);
			if(EventValueHasChanged != null)
				EventValueHasChanged(key, val);
		}
		public void SetStoredValue(EEnvDict env, string key, int val)
		{
			changeDone = true;
			_saveDataRWWrapper.SetStoredValue(env, key, val);
			if(EventValueHasChanged != null)
				EventValueHasChanged(key, val);
		}
		public void SetStoredValue(EEnvDict env, string key, long val)
		{
			changeDone = true;
			_saveDataRWWrapper.SetStoredValue(env, key, val);
			if(EventValueHasChanged != null)
				EventValueHasChanged(key, val);
		}
		public void SetStoredValue(EEnvDict env, string key, bool val)
		{
			changeDone = true;
			_saveDataRWWrapper.SetStoredValue(env, key, val);
			if(EventValueHasChanged != null)
				EventValueHasChanged(key, val);
		}
		public void SetStoredValue(EEnvDict env, string key, object val)
		{
			changeDone = true;
			_saveDataRWWrapper.SetStoredValue(env, key, val);
			if(EventValueHasChanged != null)
				EventValueHasChanged(key, val);
		}

		/// <summary>
		/// Getters forward to the wrapper and touch neither the dirty flag nor the events. They
		/// return false with a default value when the key is missing or holds another type.
		/// </summary>
		public bool GetStoredValue(EEnvDict env, string key, out string val)
		{
			return _saveDataRWWrapper.GetStoredValue(env, key, out val);
		}
		public bool GetStoredValue(EEnvDict env, string key, out Vector3 val)
		{
			object obj;
			Vector3Serializable v = _saveDataRWWrapper.GetStoredValue(env, key, out obj) ? obj as Vector3Serializable : null;
			val = (v != null) ? new Vector3(v.x, v.y, v.z) : Vector3.zero;
			return v != null;
		}
		public bool GetStoredValue(EEnvDict env, string key, out float val)
		{
            return _saveDataRWWrapper.GetStoredValue(env, key, out val);
		}
		
		public bool GetStoredValue(EEnvDict env, string key, out int val)
		{
			return _saveDataRWWrapper.GetStoredValue(env, key, out val);
		}
		public bool GetStoredValue(EEnvDict env, string key, out long val)
		{
			return _saveDataRWWrapper.GetStoredValue(env, key, out val);
		}
		public bool GetStoredValue(EEnvDict env, string key, out bool val)
		{
			return _saveDataRWWrapper.GetStoredValue(env, key, out val);
		}
        public bool GetStoredValue(EEnvDict env, string key, out object val)
        {
            return _saveDataRWWrapper.GetStoredValue(env, key, out val);
        }
		

	}
}
