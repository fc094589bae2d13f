// Stand-in for the Unity engine's GameObject: a named node of the scene holding its Transform and components, active or not, with SendMessage and Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _activeInHierarchy;
		internal bool _dontDestroyOnLoad;
		// Being copied by Instantiate: no message until the whole copy is built.
		internal bool _building;
		// Being destroyed: nothing comes back to life.
		internal bool _destroying;
		string _tag = "Untagged";
		int _layer;
		bool _isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool building)
		{
			_name = name;
			_building = building;
			_transform = (Transform)Component.Create(typeof(Transform), this);
			_components.Add(_transform);
			EngineWorld.RegisterGameObject(this);
			if (!building)
			{
				EngineWorld._roots.Add(this);
				_activeInHierarchy = true;
			}
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return _tag; }
			// Any string is stored as the tag in this stub. Unity throws when the tag is not
			// defined in the project's tag list.
			set { _tag = value; }
		}

		public int layer
		{
			get { return _layer; }
			// Any int is stored as the layer in this stub, with no range check. Unity allows only
			// layers 0 to 31 and logs an error for any other value.
			set { _layer = value; }
		}

		public bool isStatic
		{
			get { return _isStatic; }
			set { _isStatic = value; }
		}

		// ---- active state ----

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return _activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed)
			{
				return;
			}
			if (value && _destroying)
			{
				return;
			}
			_activeSelf = value;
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
				Debug.LogError("AddComponent on " + _name + ": " + (componentType == null ? "null" : componentType.FullName) + " is no component");
				return null;
			}
			if (componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent on " + _name + ": it has its transform already");
				return null;
			}
			// The components that this one requires come first, when missing.
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req._needed != null && GetComponent(req._needed) == null)
				{
					AddComponent(req._needed);
				}
			}
			Component c = Component.Create(componentType, this);
			_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				EngineWorld.RegisterBehaviour(mb);
				if (_activeInHierarchy && !_building)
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

		static readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();

		internal static Type TypeByName(string className)
		{
			Type found;
			if (_typesByName.TryGetValue(className, out found))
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
			_typesByName[className] = found;
			return found;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T && !c._destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c) && !c._destroyed)
				{
					return c;
				}
			}
			return null;
		}

		// By class name (the class or one of its bases).
		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
			{
				if (c._destroyed)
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
			foreach (Component c in _components)
			{
				if (c is T && !c._destroyed)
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
			if (!go._activeInHierarchy)
			{
				return default(T);
			}
			T own = go.GetComponent<T>();
			if (own != null)
			{
				return own;
			}
			foreach (Transform child in go._transform._children)
			{
				T found = FindInChildren<T>(child._gameObject);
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
			if (!includeInactive && !go._activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go._components)
			{
				if (c is T && !c._destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			foreach (Transform child in go._transform._children)
			{
				CollectInChildren<T>(child._gameObject, includeInactive, list);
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
			for (Transform t = _transform; t != null; t = t._parent)
			{
				GameObject go = t._gameObject;
				if (!go._activeInHierarchy)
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
			if (_activeInHierarchy && !_destroyed)
			{
				foreach (Component c in _components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed)
					{
						received |= MessageTable.Send(mb, methodName, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage: nothing on " + _name + " takes " + methodName);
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
				foreach (GameObject first in fromRoot ? EngineWorld._roots : EngineWorld._gameObjects)
				{
					if (first._destroyed || !first._activeInHierarchy || first._name != firstName)
					{
						continue;
					}
					Transform t = rest == null ? first._transform : first._transform.Find(rest);
					if (t != null && t._gameObject._activeInHierarchy)
					{
						return t._gameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in EngineWorld._gameObjects)
			{
				if (!go._destroyed && go._activeInHierarchy && go._name == name)
				{
					return go;
				}
			}
			return null;
		}
	}
}
