// Stand-in for the Unity engine's Android Java bridge objects (AndroidJavaObject, AndroidJavaClass): no Java runs here, so a call returns its type's empty value (a plugin class's "instance" gives the plugin object) unless a plugin stand-in answers.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly string _className;

		// Stands for an instance of the named Java class; nothing is created on this side.
		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			object result;
			BillingPluginStandIn.TryCall(_className, methodName, args, out result);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object result;
			if (BillingPluginStandIn.TryCall(_className, methodName, args, out result) && result is ReturnType)
			{
				return (ReturnType)result;
			}
			return default(ReturnType);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			object result;
			if (BillingPluginStandIn.TryCallStatic(_className, methodName, args, out result) && result is ReturnType)
			{
				return (ReturnType)result;
			}
			// A plugin class gives its plugin object, whose calls return their empty values.
			if (methodName == "instance" && typeof(ReturnType) == typeof(AndroidJavaObject))
			{
				return (ReturnType)(object)new AndroidJavaObject(_className);
			}
			return default(ReturnType);
		}

		// No JNI class or object reference exists here.
		public IntPtr GetRawClass()
		{
			return IntPtr.Zero;
		}

		public IntPtr GetRawObject()
		{
			return IntPtr.Zero;
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}
}
