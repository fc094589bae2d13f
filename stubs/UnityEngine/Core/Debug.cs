// Stand-in for the Unity engine's Debug: log messages to the console (errors to the error stream); drawing debug lines draws nothing here.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Console.Out.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
		}

		// Lines are drawn in the editor's scene view only: there is none here.
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}
	}
}
