// Stand-in for the Unity engine's GameObject: a named node of the scene holding its Transform and components, active or not, with SendMessage and Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_ActiveInHierarchy;
		internal bool m_DontDestroyOnLoad;
		// Being copied by Instantiate: no message until the whole copy is built.
		internal bool m_Building;
		// Being destroyed: nothing comes back to life.
		internal bool m_Destroying;
		string m_Tag = "Untagged";
		int m_Layer;
		bool m_IsStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool building)
		{
			m_Name = name;
			m_Building = building;
			m_Transform = (Transform)Component.Create(typeof(Transform), this);
			m_Components.Add(m_Transform);
			EngineWorld.RegisterGameObject(this);
			if (!building)
			{
				EngineWorld.s_Roots.Add(this);
				m_ActiveInHierarchy = true;
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public int layer
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		public bool isStatic
		{
			get { return m_IsStatic; }
			set { m_IsStatic = value; }
		}

		// ---- active state ----

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get { return m_ActiveInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			if (value && m_Destroying)
			{
				return;
			}
			m_ActiveSelf = value;
			EngineWorld.UpdateActive(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent on " + m_Name + ": " + (componentType == null ? "null" : componentType.FullName) + " is no component");
				return null;
			}
			if (componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent on " + m_Name + ": it has its transform already");
				return null;
			}
			// The components that this one requires come first, when missing.
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Needed != null && GetComponent(req.m_Needed) == null)
				{
					AddComponent(req.m_Needed);
				}
			}
			Component c = Component.Create(componentType, this);
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				EngineWorld.RegisterBehaviour(mb);
				if (m_ActiveInHierarchy && !m_Building)
				{
					EngineWorld.Activate(mb);
				}
			}
			return c;
		}

		// The class named (an engine class or a script), as the engine's string form does.
		public Component AddComponent(string className)
		{
			Type t = TypeByName(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no class named '" + className + "'");
				return null;
			}
			return AddComponent(t);
		}

		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();

		internal static Type TypeByName(string className)
		{
			Type found;
			if (s_TypesByName.TryGetValue(className, out found))
			{
				return found;
			}
			found = typeof(GameObject).Assembly.GetType("UnityEngine." + className);
			if (found == null || !typeof(Component).IsAssignableFrom(found))
			{
				found = null;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type t = a.GetType(className);
					if (t != null && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
			}
			s_TypesByName[className] = found;
			return found;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		// By class name (the class or one of its bases).
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.m_Destroyed)
				{
					continue;
				}
				for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				{
					if (t.Name == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		// This object's or a child's (depth first), among the active objects.
		public T GetComponentInChildren<T>()
		{
			return FindInChildren<T>(this);
		}

		static T FindInChildren<T>(GameObject go)
		{
			if (!go.m_ActiveInHierarchy)
			{
				return default(T);
			}
			T own = go.GetComponent<T>();
			if (own != null)
			{
				return own;
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				T found = FindInChildren<T>(child.m_GameObject);
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren<T>(this, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.m_ActiveInHierarchy)
			{
				return;
			}
			foreach (Component c in go.m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectInChildren<T>(child.m_GameObject, includeInactive, list);
			}
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren<Component>(this, includeInactive, list);
			list.RemoveAll(c => !type.IsInstanceOfType(c));
			return list.ToArray();
		}

		// This object's or a parent's, among the active objects.
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!go.m_ActiveInHierarchy)
				{
					continue;
				}
				T found = go.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		// ---- the engine components' shortcuts ----

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		// Calls the method of that name (any visibility) on every script of this object, if the object is active.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (m_ActiveInHierarchy && !m_Destroyed)
			{
				foreach (Component c in m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed)
					{
						received |= MessageTable.Send(mb, methodName, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage: nothing on " + m_Name + " takes " + methodName);
			}
		}

		// ---- find ----

		// An active object by name, or by a path of names ("a/b/c"; "/a/b/c" starts from a root object).
		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (name.IndexOf('/') >= 0)
			{
				bool fromRoot = name.StartsWith("/", StringComparison.Ordinal);
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string firstName = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (GameObject first in fromRoot ? EngineWorld.s_Roots : EngineWorld.s_GameObjects)
				{
					if (first.m_Destroyed || !first.m_ActiveInHierarchy || first.m_Name != firstName)
					{
						continue;
					}
					Transform t = rest == null ? first.m_Transform : first.m_Transform.Find(rest);
					if (t != null && t.m_GameObject.m_ActiveInHierarchy)
					{
						return t.m_GameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in EngineWorld.s_GameObjects)
			{
				if (!go.m_Destroyed && go.m_ActiveInHierarchy && go.m_Name == name)
				{
					return go;
				}
			}
			return null;
		}
	}
}
