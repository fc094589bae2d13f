// Stand-in for the Unity engine's Component: a part attached to a GameObject; forwards the component lookups, name, tag and SendMessage to it.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Component : Object
	{
		// The GameObject that the component being created goes to, so that it knows its object from its constructor on.
		[ThreadStatic]
		static GameObject _constructing;
		[ThreadStatic]
		static Type _constructingType;

		internal GameObject _gameObject;

		public Component()
		{
			if (_constructingType == GetType())
			{
				_gameObject = _constructing;
			}
		}

		internal static Component Create(Type type, GameObject owner)
		{
			GameObject previous = _constructing;
			Type previousType = _constructingType;
			_constructing = owner;
			_constructingType = type;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			}
			finally
			{
				_constructing = previous;
				_constructingType = previousType;
			}
			c._gameObject = owner;
			return c;
		}

		internal override string GetName()
		{
			return _gameObject != null ? _gameObject._name : _name;
		}

		internal override void SetName(string value)
		{
			if (_gameObject != null)
			{
				_gameObject._name = value;
			}
			else
			{
				_name = value;
			}
		}

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject != null ? _gameObject._transform : null; }
		}

		public string tag
		{
			get { return _gameObject != null ? _gameObject.tag : null; }
			// Setting a tag passes it to GameObject.tag, which in this stub takes any string.
			// Unity throws instead when the tag is not defined in the project's tag list.
			set { if (_gameObject != null) _gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return _gameObject != null ? _gameObject.GetComponent<T>() : default(T);
		}

		public T[] GetComponents<T>()
		{
			return _gameObject != null ? _gameObject.GetComponents<T>() : new T[0];
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject != null ? _gameObject.GetComponentInChildren<T>() : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _gameObject != null ? _gameObject.GetComponentsInChildren<T>(includeInactive) : new T[0];
		}

		public T GetComponentInParent<T>()
		{
			return _gameObject != null ? _gameObject.GetComponentInParent<T>() : default(T);
		}

		public void SendMessage(string methodName, object value)
		{
			_gameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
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

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public ParticleSystem particleSystem
		{
			get { return GetComponent<ParticleSystem>(); }
		}
	}
}
