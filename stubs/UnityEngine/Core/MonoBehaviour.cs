// Stand-in for the Unity engine's MonoBehaviour: the base of scripts; the engine's messages (Awake, OnEnable, Start, Update...) are found by name and called by the frame loop; coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		// OnEnable has run and OnDisable not since: the behaviour gets its per-frame messages.
		internal bool _live;
		internal bool _startCalled;
		internal bool _startQueued;
		internal List<Coroutine> _coroutines;
		MessageTable _messages;

		internal MessageTable Messages
		{
			get
			{
				if (_messages == null)
				{
					_messages = MessageTable.For(GetType());
				}
				return _messages;
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// Runs the routine now up to its first yield, then as its yields say (next frame, seconds, end of frame, a download, another coroutine).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine on " + name + ": no routine");
				return null;
			}
			if (_destroyed || _gameObject == null || !_gameObject._activeInHierarchy)
			{
				Debug.LogError("StartCoroutine on " + name + ": the object is inactive or destroyed");
				return null;
			}
			return CoroutineScheduler.Start(this, routine);
		}
	}

	// The engine messages that a script class has, found once per class by name (private ones too).
	internal sealed class MessageTable
	{
		internal MethodInfo Awake;
		internal MethodInfo OnEnable;
		internal MethodInfo Start;
		internal MethodInfo Update;
		internal MethodInfo LateUpdate;
		internal MethodInfo FixedUpdate;
		internal MethodInfo OnGUI;
		internal MethodInfo OnDisable;
		internal MethodInfo OnDestroy;
		internal MethodInfo OnApplicationQuit;

		static readonly Dictionary<Type, MessageTable> _tables = new Dictionary<Type, MessageTable>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> _receivers = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MessageTable For(Type type)
		{
			MessageTable table;
			if (!_tables.TryGetValue(type, out table))
			{
				table = new MessageTable();
				table.Awake = Find(type, "Awake", Type.EmptyTypes);
				table.OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
				table.Start = Find(type, "Start", Type.EmptyTypes);
				table.Update = Find(type, "Update", Type.EmptyTypes);
				table.LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
				table.FixedUpdate = Find(type, "FixedUpdate", Type.EmptyTypes);
				table.OnGUI = Find(type, "OnGUI", Type.EmptyTypes);
				table.OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
				table.OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
				table.OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes);
				_tables[type] = table;
			}
			return table;
		}

		// The most derived method of that name and parameters, below MonoBehaviour.
		static MethodInfo Find(Type type, string name, Type[] parameters)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, Declared, null, parameters, null);
				if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
				{
					return m;
				}
			}
			return null;
		}

		// Calls the script's method of that name: one taking the value (when it fits) or one taking nothing. False when the script has none (no script has a method without a name).
		internal static bool Send(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo[] candidates = methodName != null ? Receivers(mb.GetType(), methodName) : new MethodInfo[0];
			if (candidates.Length == 0)
			{
				return false;
			}
			MethodInfo withValue = null;
			MethodInfo withNothing = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && withValue == null && Fits(ps[0].ParameterType, value))
				{
					withValue = m;
				}
				else if (ps.Length == 0 && withNothing == null)
				{
					withNothing = m;
				}
			}
			if (withValue != null)
			{
				EngineWorld.Call(withValue, mb, new object[] { value });
			}
			else if (withNothing != null)
			{
				EngineWorld.Call(withNothing, mb, null);
			}
			else
			{
				Debug.LogError(mb.GetType().Name + "." + methodName + " takes no " + (value == null ? "null" : value.GetType().Name));
			}
			return true;
		}

		static bool Fits(Type parameterType, object value)
		{
			if (value == null)
			{
				return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
			}
			return parameterType.IsInstanceOfType(value);
		}

		static MethodInfo[] Receivers(Type type, string methodName)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!_receivers.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				_receivers[type] = byName;
			}
			MethodInfo[] found;
			if (!byName.TryGetValue(methodName, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Declared))
					{
						if (m.Name == methodName && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				byName[methodName] = found;
			}
			return found;
		}
	}
}
