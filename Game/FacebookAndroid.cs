/*
 * Wraps a native Android Facebook plugin object and forwards each FacebookDriver call to it over
 * Unity's Java bridge. Initialize must run first, since it fetches the plugin's singleton and
 * stores it in the only field. Until then, methods either return at once off Android or hand back
 * defaults (false, empty string, zero) while that field is null. Dialog and graph calls turn a C#
 * dictionary into an android.os.Bundle before passing it on, and integer ids let GetRequestResult
 * read back the result of an earlier request.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookAndroid : FacebookDriver
{
	/// <summary>
	/// Null until Initialize runs on Android; most methods treat null here as "not initialized".
	/// </summary>
	private AndroidJavaObject					_facebookPlugin;

	public FacebookAndroid()
	{}

	public void Initialize()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		// The class handle is only needed to fetch the singleton, so the using block releases its
		// Java reference; the returned instance is kept in the field.
		using (var facebookPluginClass = new AndroidJavaClass("com.valbezo.facebook.FacebookPlugin"))
		{
			_facebookPlugin = facebookPluginClass.CallStatic<AndroidJavaObject>("instance");
		}

		_facebookPlugin.Call("initialize");
	}

	public void RequestNewReadPermissions(string[] permissions, int id)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		_facebookPlugin.Call("requestNewReadPermissions", permissions, id);
	}
	
	public void RequestNewPublishPermissions(string[] permissions, int id)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		_facebookPlugin.Call("requestNewPublishPermissions", permissions, id);
	}
	
	public bool IsSessionValid()
	{
		if (_facebookPlugin == null)
		{
			return false;
		}

		return _facebookPlugin.Call<bool>("isSessionValid");
	}

	public string GetAccessToken()
	{
		if (_facebookPlugin == null)
		{
			return string.Empty;
		}

		return _facebookPlugin.Call<string>("getSessionToken");
	}

	public long GetExpirationDate()
	{
		if (_facebookPlugin == null)
		{
			return 0;
		}

		// TryParse leaves expDate at 0 when the string is null or not a number, so callers get 0
		// both without a plugin and for an unparsable value.
		string expDateString = _facebookPlugin.Call<string>("getExpirationDate");

		// in tick format
		long expDate = 0;
		long.TryParse(expDateString, out expDate);

		return expDate;
	}

	public void Login()
	{
		if (_facebookPlugin == null)
		{
			return;
		}

		_facebookPlugin.Call("login");
	}
	
	public void Logout()
	{
		if (_facebookPlugin == null)
		{
			return;
		}
		
		_facebookPlugin.Call("logout");
	}

	public void ShowDialog(string dialogType, Dictionary<string, object> parameters)
	{
		if (_facebookPlugin == null)
		{
			return;
		}
		
		// The bundle is only needed for the native call, and its Java reference is released when
		// the using block ends.
		using (var paramBundle = new AndroidJavaObject("android.os.Bundle"))
		{
			ParametersToBundle(paramBundle, parameters);

			_facebookPlugin.Call("showDialog", dialogType, paramBundle);
		}
	}
	
	public void GraphRequest(string graphPath, string httpMethod, Dictionary<string, object> parameters, int id)
	{
		if (_facebookPlugin == null)
		{
			return;
		}
		
		using (var paramBundle = new AndroidJavaObject("android.os.Bundle"))
		{
			ParametersToBundle(paramBundle, parameters);

			// The id is passed through so the matching result can later be read with
			// GetRequestResult(id).
			_facebookPlugin.Call("graphRequest", graphPath, httpMethod, paramBundle, id);
		}
	}
	
	/// <summary>
	/// Copies each entry into the bundle: byte[] values go through putByteArray, and anything else
	/// goes through putString as its ToString text, so an int 5 becomes "5". A null dictionary
	/// leaves the bundle empty.
	/// </summary>
	private void ParametersToBundle(AndroidJavaObject bundle, Dictionary<string, object> parameters)
	{
		if(parameters != null)
		{
			ValbezoDebug.Log("Transmiting parameters ...");
			
			// Both method ids are resolved from their JNI signatures once per call, before the
			// loop, and reused for every entry.
			System.IntPtr putString = AndroidJNI.GetMethodID(bundle.GetRawClass(),"putString","(Ljava/lang/String;Ljava/lang/String;)V");
			System.IntPtr byteArray = AndroidJNI.GetMethodID(bundle.GetRawClass(),"putByteArray","(Ljava/lang/String;[B)V");

			// One argument array is reused for every entry, and both slots are overwritten before
			// each call.
			object[] args = new object[2];
			foreach(KeyValuePair<string, object> entry in parameters)
			{
				args[0] = new AndroidJavaObject("java.lang.String", entry.Key);

				if (entry.Value is byte[])
				{
					ValbezoDebug.Log ("Transforming to a byte array of length : " + ((byte[])entry.Value).Length);
					args[1] = entry.Value;
					jvalue[] jniArgs = AndroidJNIHelper.CreateJNIArgArray(args);
					AndroidJNI.CallVoidMethod
					(
						bundle.GetRawObject(),
						byteArray,
						jniArgs
					);
					// Frees the JNI argument array built for this call; the Java key string is
					// disposed after the branch.
					AndroidJNIHelper.DeleteJNIArgArray(args, jniArgs);
				}
				else
				{
					ValbezoDebug.Log ("Transforming to String ...");
					args[1] = new AndroidJavaObject("java.lang.String", entry.Value.ToString());
					
					jvalue[] jniArgs = AndroidJNIHelper.CreateJNIArgArray(args);
					AndroidJNI.CallVoidMethod
					(
						bundle.GetRawObject(),
						putString,
						jniArgs
					);
					AndroidJNIHelper.DeleteJNIArgArray(args, jniArgs);
					((AndroidJavaObject)args[1]).Dispose();
				}
				((AndroidJavaObject)args[0]).Dispose();
			}
		}
	}

	/// <summary>
	/// Reads the stored result for an id passed earlier to GraphRequest or a permission request;
	/// the string's format is set on the native side.
	/// </summary>
	public string GetRequestResult(int id)
	{
		if (_facebookPlugin == null)
		{
			return string.Empty;
		}

		return _facebookPlugin.Call<string>("getRequestResult", id);
	}
}
