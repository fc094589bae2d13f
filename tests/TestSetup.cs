using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Valbezo.Game;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Valbezo.Tests.NoUnexpectedException]

namespace Valbezo.Tests
{
	/// <summary>
	/// Points the stand-in's data folder at a fresh temporary folder before anything reads it; the process-wide state that
	/// tests set back (a new process, a new player, the popup queue, the texts); reflection on private fields.
	/// </summary>
	public static class TestSetup
	{
		public static readonly string DataFolder;

		/// <summary>What the engine's logger writes to the error stream during the test running (and writes on).</summary>
		public static readonly ErrorLog Errors = new ErrorLog(Console.Error);

		/// <summary>Set by a test that logs an exception on purpose.</summary>
		public static bool ExceptionExpected;

		static TestSetup()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "valbezo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("VALBEZO_DATA", DataFolder);
			Console.SetError(Errors);
		}

		public sealed class ErrorLog : StringWriter
		{
			readonly TextWriter _error;

			public ErrorLog(TextWriter error)
			{
				_error = error;
			}

			public override void Write(char value)
			{
				base.Write(value);
				_error.Write(value);
			}

			public override void Write(string value)
			{
				base.Write(value);
				_error.Write(value);
			}
		}

		/// <summary>Takes the handlers of destroyed scripts (e.g. StatsManager's), and of the singletons of those types, out of the game's static events.</summary>
		public static void DropDeadListeners(System.Collections.Generic.ICollection<Type> gone = null)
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
						if ((handler.Target is UnityEngine.Object target && target == null) || (gone != null && handler.Target != null && gone.Contains(handler.Target.GetType())))
							handlers = Delegate.Remove(handlers, handler);
					}
					field.SetValue(null, handlers);
				}
			}
		}

		/// <summary>
		/// A launch as a new process makes it: the world, the game's plain singletons and the wave manager's count of waiting spawners are gone (the save stays in
		/// PlayerPrefs), and no popup is shown or waiting.
		/// </summary>
		public static void NewProcess()
		{
			EngineLoop.Reset();
			System.Collections.Generic.List<Type> gone = new System.Collections.Generic.List<Type>();
			foreach (Type type in typeof(ValbezoGame).Assembly.GetTypes())
			{
				FieldInfo instance = type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
				if (instance != null && !type.ContainsGenericParameters && !typeof(UnityEngine.Object).IsAssignableFrom(instance.FieldType))
				{
					instance.SetValue(null, null);
					gone.Add(type);
				}
			}
			DropDeadListeners(gone);
			ClearPopupQueue();
			ClearStatic(typeof(WaveManager), "_nbShootZoneAndSpawnPointAwakenButNotStarted");
		}

		/// <summary>The popup queue lives in statics of its own: after this none is shown or waiting.</summary>
		public static void ClearPopupQueue()
		{
			foreach (FieldInfo field in typeof(NotificationsManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.GetValue(null) is IList list)
					list.Clear();
				else if (!field.FieldType.IsValueType)
					field.SetValue(null, null);
				else
					field.SetValue(null, Activator.CreateInstance(field.FieldType));
			}
		}

		/// <summary>
		/// A new player: an empty world, no save in PlayerPrefs, the settings, build config, shop, store and ads
		/// singletons rebuilt on next use, the ads on.
		/// </summary>
		public static void NewPlayer()
		{
			EngineLoop.Reset();
			for (int i = 0; PlayerPrefs.HasKey(i == 0 ? "MainSave" : "MainSave" + i); i++)
			{
				PlayerPrefs.DeleteKey(i == 0 ? "MainSave" : "MainSave" + i);
			}
			ClearInstances(typeof(UserSettings), typeof(BuildConfigVariables), typeof(Shop), typeof(PrivateShopInternalFacade), typeof(Ads));
			ClearStatic(typeof(Shop), "_versionedFileManager");
			SetStatic(typeof(Ads), "_isEnable", true);
		}

		/// <summary>The texts are read again, in the language of the device.</summary>
		public static void ResetLocalisation()
		{
			SetStatic(typeof(ValbezoLocManager), "_locMap", null);
			SetStatic(typeof(ValbezoLocManager), "bForceLanguage", false);
		}

		// ---- reflection on what a scene file, the inspector or a new run sets ----

		/// <summary>The field of that name, private ones included, on the type or the first of its base types that declares it.</summary>
		public static FieldInfo Field(Type type, string name, BindingFlags flags)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, flags | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(type.Name, name);
		}

		/// <summary>Sets a field as the inspector would (private serialized fields included).</summary>
		public static void Set(object target, string field, object value)
		{
			Field(target.GetType(), field, BindingFlags.Instance).SetValue(target, value);
		}

		public static object Get(object target, string field)
		{
			return Field(target.GetType(), field, BindingFlags.Instance).GetValue(target);
		}

		public static void SetStatic(Type type, string field, object value)
		{
			Field(type, field, BindingFlags.Static).SetValue(null, value);
		}

		public static object GetStatic(Type type, string field)
		{
			return Field(type, field, BindingFlags.Static).GetValue(null);
		}

		/// <summary>A static field back to its type's default (null, 0, false).</summary>
		public static void ClearStatic(Type type, string field)
		{
			FieldInfo f = Field(type, field, BindingFlags.Static);
			f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		}

		/// <summary>Those singletons are made again on next use.</summary>
		public static void ClearInstances(params Type[] types)
		{
			foreach (Type type in types)
			{
				ClearStatic(type, "_instance");
			}
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			// touching the static constructor sets the variable first
			Directory.Exists(DataFolder);
		}
	}

	/// <summary>A test fails when a script threw during it (the engine logs the exception) unless it expects that (TestSetup.ExceptionExpected).</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class NoUnexpectedExceptionAttribute : Xunit.Sdk.BeforeAfterTestAttribute
	{
		public override void Before(MethodInfo test)
		{
			TestSetup.Errors.GetStringBuilder().Clear();
			TestSetup.ExceptionExpected = false;
		}

		public override void After(MethodInfo test)
		{
			string errors = TestSetup.Errors.ToString();
			if (!TestSetup.ExceptionExpected && errors.Contains("Exception: "))
			{
				throw new Xunit.Sdk.XunitException("An exception was logged:\n" + errors);
			}
		}
	}
}
