// Stand-in for the Unity engine's raw JNI access (AndroidJNI, AndroidJNIHelper, jvalue): no Java virtual machine runs here, so lookups find nothing and calls return null references.
using System;

namespace UnityEngine
{
	public struct jvalue
	{
	}

	public static class AndroidJNI
	{
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
		{
			return IntPtr.Zero;
		}

		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			return IntPtr.Zero;
		}

		public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
		}
	}

	public static class AndroidJNIHelper
	{
		// One JNI argument per value; with no virtual machine there is nothing to put in them.
		public static jvalue[] CreateJNIArgArray(object[] args)
		{
			return new jvalue[args == null ? 0 : args.Length];
		}

		// The arguments hold no references to free.
		public static void DeleteJNIArgArray(object[] args, jvalue[] jniArgs)
		{
		}
	}
}
