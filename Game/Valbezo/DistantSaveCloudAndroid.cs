/*
 * Cloud-save provider that sends SaveData as bytes to the Google Play Game Services plugin and
 * routes the replies through ValbezoDistantSaveCloudAndroidManager. Saving, loading and conflict
 * resolution all set the manager's two static handlers, for retrieved state and for conflicts,
 * before calling Java. Only one operation can therefore be in flight, and starting another
 * replaces the earlier handlers. Save results come back through the same retrieved message as
 * loads, so the save paths install an adapter that forwards only the status. A conflict hands the
 * caller both states and a ConflictIdentityAndroid, which has to be passed back through
 * ResolveConflict.
 */
using UnityEngine;
using System;
using Valbezo;
using Valbezo.Game;

namespace Valbezo {
public class DistantSaveCloudAndroid : ICloudProvider
{
    private AndroidJavaObject _javaInstance;
    private GameObject _gameObject;

    public DistantSaveCloudAndroid() 
    {
        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.googleplaygameservice.GooglePlayGameServicePlugin"))
        {
            _javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
        }
        _gameObject = new GameObject("ValbezoDistantSaveCloudAndroidManager");
        _gameObject.AddComponent<ValbezoDistantSaveCloudAndroidManager>();
        GameObject.DontDestroyOnLoad(_gameObject);
        ValbezoDistantSaveCloudAndroidManager._driver = this;
		// The manager reads conflict states and loaded states through this shared reference, so it
		// must be set before any message arrives.
		ValbezoDistantSaveCloudAndroidManager._javaInstance = _javaInstance;
    }
 
	public void Initialize()
	{
		
	}
 
    public void Save(SaveData state, Action<EValbezoCloudError> onStateSaved, Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict)
	{
        ValbezoDebug.Log("[DSCA] Save");
        if (_javaInstance != null)
        {
            ValbezoDistantSaveCloudAndroidManager._onStateConflict = onStateConflict;
            // Drops the state argument, because a save reply needs only its status.
            ValbezoDistantSaveCloudAndroidManager._onStateRetrieved = (status, stateE) => {
                if (onStateSaved != null)
                {
                    onStateSaved(status);
                }
            };
            
            _javaInstance.Call("save", SaveData.SaveDataToByteArray(state));
        }
        else
        {
            if (onStateSaved != null)
            {
                // Without a plugin instance the save fails at once with UnknownError.
                onStateSaved(EValbezoCloudError.UnknownError);
            }
        }
	}
 
    public void GetDistantSave(Action<EValbezoCloudError, SaveDataReadOnlyWrapper> onStateLoaded, Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict)
	{
        ValbezoDebug.Log("[DSCA] GetDistantSave");
        if (_javaInstance != null)
        {
            ValbezoDistantSaveCloudAndroidManager._onStateRetrieved = onStateLoaded;
            ValbezoDistantSaveCloudAndroidManager._onStateConflict = onStateConflict;
            _javaInstance.Call("getDistantSave");
        }
        else
        {
            if (onStateLoaded != null)
            {
                onStateLoaded(EValbezoCloudError.UnknownError, null);
            }
        }
	}
 
	public void ResolveConflict(SaveData resolvedState, AConflictIdentity conflictIdentitiy, Action<EValbezoCloudError> onStateSaved, Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onStateConflict)
	{
        ValbezoDebug.Log("[DSCA] ResolveConflict");
        // Only ConflictIdentityAndroid carries the token the plugin needs, so any other identity,
        // or null, is rejected with UnknownError.
        if (conflictIdentitiy == null || !(conflictIdentitiy is ConflictIdentityAndroid))
        {
            ValbezoDebug.LogError("[DSCA] ResolveConflict: wrong conflict identity! Abort resolution");
            if (onStateSaved != null)
            {
                onStateSaved(EValbezoCloudError.UnknownError);
            }
        }
        else
        {
            // Without a plugin instance, neither callback is invoked.
            if (_javaInstance != null)
            {
                ValbezoDistantSaveCloudAndroidManager._onStateRetrieved = (status, state) => {
                    if (onStateSaved != null)
                    {
                        onStateSaved(status);
                    }
                };
                ValbezoDistantSaveCloudAndroidManager._onStateConflict = onStateConflict;
                _javaInstance.Call("resolveConflict", SaveData.SaveDataToByteArray(resolvedState), ((ConflictIdentityAndroid)conflictIdentitiy).conflictToken);
            }
        }
	}
}

}
