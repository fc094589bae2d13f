using System;
using System.IO;
using System.Reflection;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valbezo.Tests
{
	/// <summary>Points the stand-in's data folder at a fresh temporary folder before anything reads it.</summary>
	public static class TestSetup
	{
		public static readonly string DataFolder;

		static TestSetup()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "valbezo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("VALBEZO_DATA", DataFolder);
		}

		/// <summary>Takes the handlers of destroyed scripts (e.g. StatsManager's) out of the game's static events.</summary>
		public static void DropDeadListeners()
		{
			foreach (Type type in typeof(ValbezoGame).Assembly.GetTypes())
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (type.ContainsGenericParameters || !typeof(Delegate).IsAssignableFrom(field.FieldType) || field.IsInitOnly)
						continue;
					Delegate handlers = (Delegate)field.GetValue(null);
					if (handlers == null)
						continue;
					foreach (Delegate handler in handlers.GetInvocationList())
					{
						if (handler.Target is UnityEngine.Object target && target == null)
							handlers = Delegate.Remove(handlers, handler);
					}
					field.SetValue(null, handlers);
				}
			}
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			// touching the static constructor sets the variable first
			Directory.Exists(DataFolder);
		}
	}
}
