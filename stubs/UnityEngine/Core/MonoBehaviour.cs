// Stand-in for the Unity engine's MonoBehaviour: the base of scripts; the engine's messages (Awake, OnEnable, Start, Update...) are found by name and called by the frame loop; coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		// OnEnable has run and OnDisable not since: the behaviour gets its per-frame messages.
		internal bool m_Live;
		internal bool m_Started;
		internal bool m_StartQueued;
		internal List<Coroutine> m_Coroutines;
		MessageTable m_Messages;

		internal MessageTable Messages
		{
			get
			{
				if (m_Messages == null)
				{
					m_Messages = MessageTable.For(GetType());
				}
				return m_Messages;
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
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (m_Destroyed || m_GameObject == null || !m_GameObject.m_ActiveInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return CoroutineScheduler.Start(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			CoroutineScheduler.Stop(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_Owner, this))
			{
				CoroutineScheduler.Stop(routine);
			}
		}

		public void StopAllCoroutines()
		{
			CoroutineScheduler.StopAll(this);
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
		internal MethodInfo OnApplicationPause;

		static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Receivers = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MessageTable For(Type type)
		{
			MessageTable table;
			if (!s_Tables.TryGetValue(type, out table))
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
				table.OnApplicationPause = Find(type, "OnApplicationPause", new Type[] { typeof(bool) });
				s_Tables[type] = table;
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

		// Calls the script's method of that name: one taking the value (when it fits) or one taking nothing. False when the script has none.
		internal static bool Send(MonoBehaviour mb, string methodName, object value)
		{
			// A null name, as an empty one, names no method.
			MethodInfo[] candidates = Receivers(mb.GetType(), methodName ?? string.Empty);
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
				Debug.LogError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ": the value given (" + (value == null ? "null" : value.GetType().Name) + ") does not fit its parameter");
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
			if (!s_Receivers.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_Receivers[type] = byName;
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
