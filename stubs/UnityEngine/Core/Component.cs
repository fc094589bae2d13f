// Stand-in for the Unity engine's Component: a part attached to a GameObject; forwards the component lookups, name, tag and SendMessage to it.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Component : Object
	{
		// The GameObject that the component being created goes to, so that it knows its object from its constructor on.
		[ThreadStatic]
		static GameObject s_Constructing;
		[ThreadStatic]
		static Type s_ConstructingType;

		internal GameObject m_GameObject;

		public Component()
		{
			if (s_ConstructingType == GetType())
			{
				m_GameObject = s_Constructing;
			}
		}

		internal static Component Create(Type type, GameObject owner)
		{
			GameObject previous = s_Constructing;
			Type previousType = s_ConstructingType;
			s_Constructing = owner;
			s_ConstructingType = type;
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
				s_Constructing = previous;
				s_ConstructingType = previousType;
			}
			c.m_GameObject = owner;
			return c;
		}

		internal override string GetName()
		{
			return m_GameObject != null ? m_GameObject.m_Name : m_Name;
		}

		internal override void SetName(string value)
		{
			if (m_GameObject != null)
			{
				m_GameObject.m_Name = value;
			}
			else
			{
				m_Name = value;
			}
		}

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject != null ? m_GameObject.m_Transform : null; }
		}

		public string tag
		{
			get { return m_GameObject != null ? m_GameObject.tag : null; }
			set { if (m_GameObject != null) m_GameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return m_GameObject != null ? m_GameObject.GetComponent<T>() : default(T);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject != null ? m_GameObject.GetComponents<T>() : new T[0];
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>() : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : new T[0];
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject != null ? m_GameObject.GetComponentInParent<T>() : default(T);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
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
