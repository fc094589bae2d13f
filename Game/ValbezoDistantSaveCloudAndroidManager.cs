/*
 * Receives save-related messages from the Google Play Game Services plugin and passes them to the
 * callbacks that the cloud driver registered. States are pulled from the plugin as byte arrays
 * through the shared static Java instance and converted into read-only SaveData wrappers. Each
 * callback fires once and is then cleared, so every new operation has to register its callbacks
 * again.
 */
using UnityEngine;
using System;
using Valbezo;
using Valbezo.Game;

public class ValbezoDistantSaveCloudAndroidManager : MonoBehaviour
{
	public static Valbezo.DistantSaveCloudAndroid _driver;
    public static AndroidJavaObject _javaInstance;
    public static Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> _onStateConflict;
    public static Action<EValbezoCloudError, SaveDataReadOnlyWrapper> _onStateRetrieved;

	public void OnStateConflict(string versionToken)
	{
		ValbezoDebug.Log ("OnStateConflict, version token: " + versionToken);
        
        if (_onStateConflict != null)
        {
            // Slot 0 is read as the local state and slot 1 as the distant state, and both are
            // fetched before the delegate runs.
            byte[] javaLocalstateResult = _javaInstance.Call<byte[]>("retrieveConflictState", 0);
            SaveDataReadOnlyWrapper localStateResult = new SaveDataReadOnlyWrapper(SaveData.ByteArrayToSaveData(javaLocalstateResult));
            
            javaLocalstateResult = _javaInstance.Call<byte[]>("retrieveConflictState", 1);
            SaveDataReadOnlyWrapper distantStateResult = new SaveDataReadOnlyWrapper(SaveData.ByteArrayToSaveData(javaLocalstateResult));
            
            var onStateConflict = _onStateConflict;
            _onStateConflict = null;
            onStateConflict (localStateResult, distantStateResult, new ConflictIdentityAndroid(versionToken));
        }
        else
        {
            ValbezoDebug.LogError("OnStateConflict, received a signal but no delegate registered!");
        }
        
		return;
	}
	
	public void OnStateRetrieved(string status)
	{
		ValbezoDebug.Log ("OnStateRetrieved, status: " + status);
        
        if (_onStateRetrieved != null)
        {
            
            SaveDataReadOnlyWrapper state = null;
            int errorNum;
            int.TryParse(status, out errorNum);
            // A status of 0 means success, and only then is the state fetched. Any other code is
            // cast directly to EValbezoCloudError and passed with a null state.
            if (errorNum == 0)
            {
                var javaResult = _javaInstance.Call<byte[]>("retrieveState");
                state = new SaveDataReadOnlyWrapper(SaveData.ByteArrayToSaveData(javaResult));
            }
            
            _onStateRetrieved((EValbezoCloudError)errorNum, state);
            _onStateRetrieved = null;
        }
        else
        {
            ValbezoDebug.LogError("OnStateRetrieved, received a signal but no delegate registered!");
        }
        
		return;
	}
}
