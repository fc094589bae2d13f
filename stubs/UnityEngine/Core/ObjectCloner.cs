// Stand-in for the Unity engine's object copy behind Instantiate (not a public engine class): copies a GameObject tree as a prefab is copied, or a single asset.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> _structHasReferences = new Dictionary<Type, bool>();

		// The engine's own classes: their state is copied by hand (name, enabled, transform values), not field by field.
		static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(GameObject) || t == typeof(Transform) || t == typeof(ScriptableObject);
		}

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("Instantiate: no original");
			}
			// Copied objects by original: the tree's objects, and the plain serializable objects met on the way.
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component)
			{
				sourceRoot = ((Component)original)._gameObject;
			}
			if (sourceRoot == null)
			{
				return CloneAsset(original, map);
			}

			List<KeyValuePair<Component, Component>> components = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(sourceRoot, null, map, components);
			foreach (KeyValuePair<Component, Component> pair in components)
			{
				pair.Value._hideFlags = pair.Key._hideFlags;
				Behaviour sourceBehaviour = pair.Key as Behaviour;
				if (sourceBehaviour != null)
				{
					((Behaviour)pair.Value)._enabled = sourceBehaviour._enabled;
				}
				CopyFields(pair.Key, pair.Value, map);
			}
			root._name = sourceRoot._name + "(Clone)";
			if (place)
			{
				root._transform._localPosition = position;
				root._transform._localRotation = rotation;
			}

			// The copy is built: it joins the scene, and its scripts wake up (Awake, then OnEnable) where active.
			List<GameObject> built = new List<GameObject>();
			Collect(root, built);
			foreach (GameObject go in built)
			{
				go._building = false;
			}
			EngineWorld._roots.Add(root);
			EngineWorld.UpdateActive(root);

			object copy;
			return map.TryGetValue(original, out copy) ? (Object)copy : root;
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go._transform._children)
			{
				Collect(child._gameObject, into);
			}
		}

		// The GameObjects, their transforms and empty components of the same classes; the fields are filled afterwards.
		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> components)
		{
			GameObject copy = new GameObject(source._name, true);
			map[source] = copy;
			map[source._transform] = copy._transform;
			copy._activeSelf = source._activeSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			copy._hideFlags = source._hideFlags;
			Transform t = copy._transform;
			t._localPosition = source._transform._localPosition;
			t._localRotation = source._transform._localRotation;
			t._localScale = source._transform._localScale;
			if (parent != null)
			{
				t._parent = parent;
				parent._children.Add(t);
			}
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed)
				{
					continue;
				}
				Component cc = Component.Create(c.GetType(), copy);
				copy._components.Add(cc);
				map[c] = cc;
				components.Add(new KeyValuePair<Component, Component>(c, cc));
				MonoBehaviour mb = cc as MonoBehaviour;
				if (mb != null)
				{
					EngineWorld.RegisterBehaviour(mb);
				}
			}
			foreach (Transform child in source._transform._children)
			{
				CloneTree(child._gameObject, t, map, components);
			}
			return copy;
		}

		// A single object that is not part of a scene (a scriptable object, a material...): a new one with the same field values.
		static Object CloneAsset(Object original, Dictionary<object, object> map)
		{
			Type type = original.GetType();
			Object copy;
			try
			{
				copy = (Object)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				copy = (Object)RuntimeHelpers.GetUninitializedObject(type);
				EngineWorld.RegisterAsset(copy);
			}
			map[original] = copy;
			copy._hideFlags = original._hideFlags;
			CopyFields(original, copy, map);
			copy._name = original._name + "(Clone)";
			return copy;
		}

		// Every instance field below the engine's own classes (public or private), delegates aside.
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (!_fields.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Declared))
					{
						if (!f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						{
							list.Add(f);
						}
					}
				}
				fields = list.ToArray();
				_fields[type] = fields;
			}
			return fields;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsOf(source.GetType()))
			{
				object value = f.GetValue(source);
				if (value is Delegate)
				{
					continue;
				}
				f.SetValue(target, CopyValue(value, map));
			}
		}

		// One field's value in the copy: the tree's objects become their copies, arrays and lists and plain serializable objects are copied, the rest is kept.
		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string)
			{
				return value;
			}
			Type type = value.GetType();
			if (type.IsValueType)
			{
				return StructHasReferences(type) ? CopyStruct(value, map) : value;
			}
			object done;
			if (map.TryGetValue(value, out done))
			{
				return done;
			}
			if (value is Object)
			{
				// outside the copied tree: the same object
				return value;
			}
			if (value is Delegate)
			{
				return null;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy;
				if (source.Rank == 1)
				{
					copy = Array.CreateInstance(type.GetElementType(), source.Length);
					map[value] = copy;
					for (int i = 0; i < source.Length; i++)
					{
						copy.SetValue(CopyValue(source.GetValue(i), map), i);
					}
				}
				else
				{
					copy = (Array)source.Clone();
					map[value] = copy;
					int[] index = new int[source.Rank];
					for (int n = 0; n < source.Length; n++)
					{
						int rest = n;
						for (int d = source.Rank - 1; d >= 0; d--)
						{
							int len = source.GetLength(d);
							index[d] = source.GetLowerBound(d) + rest % len;
							rest /= len;
						}
						copy.SetValue(CopyValue(source.GetValue(index), map), index);
					}
				}
				return copy;
			}
			if (!IsCopiedClass(type))
			{
				return value;
			}
			object clone = RuntimeHelpers.GetUninitializedObject(type);
			map[value] = clone;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral)
					{
						continue;
					}
					object v = f.GetValue(value);
					if (v is Delegate)
					{
						continue;
					}
					f.SetValue(clone, CopyValue(v, map));
				}
			}
			return clone;
		}

		// Serializable classes of the game and the stand-ins, and the serializable collections; other library objects are shared.
		static bool IsCopiedClass(Type type)
		{
			if (!type.IsSerializable || type.IsCOMObject || type.IsPointer || typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			if (IsLibraryType(type))
			{
				string ns = type.Namespace ?? "";
				return ns == "System.Collections" || ns == "System.Collections.Generic" || ns == "System.Collections.ObjectModel";
			}
			return true;
		}

		static bool IsLibraryType(Type type)
		{
			string assembly = type.Assembly.GetName().Name ?? "";
			return assembly == "mscorlib" || assembly == "netstandard" || assembly.StartsWith("System", StringComparison.Ordinal) || assembly.StartsWith("Microsoft", StringComparison.Ordinal);
		}

		static bool StructHasReferences(Type type)
		{
			if (type.IsPrimitive || type.IsEnum)
			{
				return false;
			}
			bool has;
			if (!_structHasReferences.TryGetValue(type, out has))
			{
				// assumed false while looking, for self-referencing layouts
				_structHasReferences[type] = false;
				has = false;
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Declared))
					{
						Type ft = f.FieldType;
						if (!ft.IsValueType || StructHasReferences(ft))
						{
							if (ft != typeof(string))
							{
								has = true;
							}
						}
					}
				}
				_structHasReferences[type] = has;
			}
			return has;
		}

		static object CopyStruct(object boxed, Dictionary<object, object> map)
		{
			// a boxed copy whose reference fields follow the copy rules
			object copy = RuntimeHelpers.GetObjectValue(boxed);
			foreach (FieldInfo f in boxed.GetType().GetFields(Declared))
			{
				if (f.IsLiteral)
				{
					continue;
				}
				object v = f.GetValue(boxed);
				f.SetValue(copy, v is Delegate ? null : CopyValue(v, map));
			}
			return copy;
		}
	}
}
