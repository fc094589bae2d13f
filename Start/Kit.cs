using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// What the engine does when it loads a scene: objects are made inactive, given their components
	/// and the values the scene file holds, then woken up root by root (Awake, OnEnable; Start on the
	/// next frame). Prefabs sit under an inactive holder, as assets outside the scene: Instantiate
	/// copies them awake.
	/// </summary>
	public static class Kit
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly List<GameObject> s_Built = new List<GameObject>();
		static GameObject s_Prefabs;

		/// <summary>A scene root, inactive until Wake.</summary>
		public static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			s_Built.Add(go);
			return go;
		}

		/// <summary>A child object (inactive from the start when active is false).</summary>
		public static GameObject Obj(string name, GameObject parent, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.SetActive(active);
			s_Built.Add(go);
			return go;
		}

		public static T Add<T>(this GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}

		/// <summary>A child object holding a T.</summary>
		public static T Make<T>(string name, GameObject parent, bool active = true) where T : Component
		{
			return Obj(name, parent, active).AddComponent<T>();
		}

		/// <summary>A prefab root (a copy wakes up where Instantiate puts it).</summary>
		public static GameObject Prefab(string name)
		{
			if (s_Prefabs == null)
			{
				s_Prefabs = new GameObject("(prefabs)");
				s_Prefabs.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(s_Prefabs);
			}
			return Obj(name, s_Prefabs);
		}

		/// <summary>Sets a field that the scene file holds (private ones too, of the class or its bases).</summary>
		public static T Set<T>(this T target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Fields);
				if (f != null)
				{
					f.SetValue(target, value);
					return target;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// ---- NGUI pieces ----

		public static UIPanel Panel(string name, GameObject parent, bool active = true)
		{
			return Make<UIPanel>(name, parent, active);
		}

		public static UILabel Label(string name, GameObject parent, string text = "")
		{
			UILabel label = Make<UILabel>(name, parent);
			label.text = text;
			return label;
		}

		/// <summary>A label that shows the text of a localisation key.</summary>
		public static UILabelValbezo LocLabel(string name, GameObject parent, string key = "")
		{
			return Make<UILabelValbezo>(name, parent).Set("_keyLoc", key);
		}

		/// <summary>A button (with its collider) whose tap sends function to target.</summary>
		public static UIButton Button(string name, GameObject parent, GameObject target, string function, bool active = true)
		{
			GameObject go = Obj(name, parent, active);
			go.AddComponent<BoxCollider>();
			UIButton button = go.AddComponent<UIButton>();
			if (function != null)
			{
				UIButtonMessage message = go.AddComponent<UIButtonMessage>();
				message.target = target;
				message.functionName = function;
			}
			return button;
		}

		public static UISprite Sprite(string name, GameObject parent, bool active = true)
		{
			return Make<UISprite>(name, parent, active);
		}

		// ---- waking up ----

		/// <summary>
		/// Ends the building: the scripts' serialized fields left empty get what the engine's
		/// deserialisation gives them, then the roots are activated in turn.
		/// </summary>
		public static void Wake(params GameObject[] roots)
		{
			foreach (GameObject go in s_Built)
			{
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				{
					FillSerialized(mb, 0);
				}
			}
			s_Built.Clear();
			foreach (GameObject root in roots)
			{
				root.SetActive(true);
			}
		}

		/// <summary>Forgets the prefab holder (EngineLoop.Reset has destroyed it).</summary>
		public static void Forget()
		{
			s_Built.Clear();
			s_Prefabs = null;
		}

		/// <summary>
		/// The engine never leaves a serialized field of a script null: a string is empty, a list or
		/// an array empty, a plain serializable object a new one. References to engine objects stay
		/// as the scene set them.
		/// </summary>
		static void FillSerialized(object target, int depth)
		{
			if (depth > 7)
			{
				return;
			}
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
					{
						continue;
					}
					object value = f.GetValue(target);
					if (value == null)
					{
						value = EmptyValue(f.FieldType);
						if (value == null)
						{
							continue;
						}
						f.SetValue(target, value);
					}
					if (IsPlainSerializable(f.FieldType) && !f.FieldType.IsValueType)
					{
						FillSerialized(value, depth + 1);
					}
				}
			}
		}

		static object EmptyValue(Type type)
		{
			if (type == typeof(string))
			{
				return string.Empty;
			}
			if (type.IsArray && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType()))
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]))
			{
				return Activator.CreateInstance(type);
			}
			if (IsPlainSerializable(type) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}

		static bool IsSerializable(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(type) || IsPlainSerializable(type);
		}

		static bool IsPlainSerializable(Type type)
		{
			return type.IsSerializable && !type.IsAbstract && !type.IsGenericType && !typeof(UnityEngine.Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
		}
	}
}
