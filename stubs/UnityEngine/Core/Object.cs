// Stand-in for the Unity engine's Object: base of every engine object (name, hide flags, the engine's null rules for destroyed objects, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		HideInHierarchy = 1,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = HideInHierarchy | DontSave | NotEditable,
	}

	public class Object
	{
		internal string m_Name;
		internal HideFlags m_HideFlags;
		// Set once the object is destroyed: from then on it compares equal to null.
		internal bool m_Destroyed;
		// Set by Destroy until the end of the frame destroys it.
		internal bool m_DestroyPending;

		public Object()
		{
			// Scene objects (GameObjects and their components) are kept by the scene; the others are loaded assets.
			if (!(this is GameObject) && !(this is Component))
			{
				EngineWorld.RegisterAsset(this);
			}
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		public HideFlags hideFlags
		{
			get { return m_HideFlags; }
			set { m_HideFlags = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		// A destroyed object equals null; two live objects are equal only when they are the same object.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Clone(original, true, position, rotation);
		}

		// ---- Destroy ----

		// Destroys the object at the end of the current frame (with OnDisable/OnDestroy; a GameObject takes its children and components with it).
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.m_DestroyPending)
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroy: the transform of " + obj.name + " goes only with its object");
				return;
			}
			obj.m_DestroyPending = true;
			EngineWorld.s_PendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroy: the transform of " + obj.name + " goes only with its object");
				return;
			}
			EngineWorld.DestroyNow(obj);
		}

		// Keeps the object's GameObject (a root object) when a level is loaded.
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.m_DontDestroyOnLoad = true;
			}
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = EngineWorld.FindObjects(type, false, true);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineWorld.FindObjects(type, false, false);
		}

		// The scene's objects of a type (the same as FindObjectsOfType: the active objects' components).
		public static Object[] FindSceneObjectsOfType(Type type)
		{
			return EngineWorld.FindObjects(type, false, false);
		}
	}
}
