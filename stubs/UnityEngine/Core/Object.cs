// Stand-in for the Unity engine's Object: base of every engine object (name, hide flags, the engine's null rules for destroyed objects, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// 0 until set: no flag.
	public enum HideFlags
	{
		HideAndDontSave = 1
	}

	public class Object
	{
		internal string _name;
		internal HideFlags _hideFlags;
		// Set once the object is destroyed: from then on it compares equal to null.
		internal bool _destroyed;
		// Set by Destroy until the end of the frame destroys it.
		internal bool _destroyPending;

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
			return _name;
		}

		internal virtual void SetName(string value)
		{
			_name = value;
		}

		public HideFlags hideFlags
		{
			get { return _hideFlags; }
			set { _hideFlags = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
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
			if (IsNull(obj) || obj._destroyPending)
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroy: the transform of " + obj.name + " goes only with its object");
				return;
			}
			obj._destroyPending = true;
			EngineWorld._pendingDestroy.Add(obj);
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
				go._dontDestroyOnLoad = true;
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
