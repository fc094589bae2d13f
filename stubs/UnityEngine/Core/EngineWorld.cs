// Stand-in for the Unity engine's scene bookkeeping (not a public engine class): the live objects, activation (Awake/OnEnable/OnDisable), destruction and the Find queries.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineWorld
	{
		// Every live GameObject in creation order; destroyed ones are dropped at the end of the frame.
		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		// GameObjects without a parent.
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		// Every MonoBehaviour attached to a GameObject, and those that have each per-frame message.
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> s_Updates = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> s_LateUpdates = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> s_FixedUpdates = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> s_OnGUIs = new List<MonoBehaviour>();
		// Enabled behaviours whose Start has not run yet.
		internal static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		// Objects given to Destroy, destroyed at the end of the frame.
		internal static readonly List<Object> s_PendingDestroy = new List<Object>();
		// Loaded objects that are not part of the scene (materials, text assets, scriptable objects...).
		static readonly List<WeakReference<Object>> s_Assets = new List<WeakReference<Object>>();
		static int s_AssetsAtLastPrune;

		internal static void RegisterAsset(Object asset)
		{
			s_Assets.Add(new WeakReference<Object>(asset));
			if (s_Assets.Count > 2 * s_AssetsAtLastPrune + 256)
			{
				PruneAssets();
			}
		}

		internal static void UnregisterAsset(Object asset)
		{
			s_Assets.RemoveAll(w => { Object o; return !w.TryGetTarget(out o) || ReferenceEquals(o, asset); });
		}

		internal static void PruneAssets()
		{
			s_Assets.RemoveAll(w => { Object o; return !w.TryGetTarget(out o) || o.m_Destroyed; });
			s_AssetsAtLastPrune = s_Assets.Count;
		}

		internal static void RegisterGameObject(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			MessageTable m = mb.Messages;
			s_Behaviours.Add(mb);
			if (m.Update != null) s_Updates.Add(mb);
			if (m.LateUpdate != null) s_LateUpdates.Add(mb);
			if (m.FixedUpdate != null) s_FixedUpdates.Add(mb);
			if (m.OnGUI != null) s_OnGUIs.Add(mb);
		}

		internal static void RemoveRoot(GameObject go)
		{
			for (int i = 0; i < s_Roots.Count; i++)
			{
				if (ReferenceEquals(s_Roots[i], go))
				{
					s_Roots.RemoveAt(i);
					return;
				}
			}
		}

		// Drops destroyed objects from the lists (outside the frame's loops).
		internal static void Compact()
		{
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Updates.RemoveAll(b => b.m_Destroyed);
			s_LateUpdates.RemoveAll(b => b.m_Destroyed);
			s_FixedUpdates.RemoveAll(b => b.m_Destroyed);
			s_OnGUIs.RemoveAll(b => b.m_Destroyed);
			s_StartQueue.RemoveAll(b => b.m_Destroyed);
		}

		// ---- messages ----

		// Calls a message method; an exception is logged and the others go on, as the engine does.
		internal static void Call(MethodInfo method, object target, object[] args)
		{
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void Awake(MonoBehaviour mb)
		{
			mb.m_Awoken = true;
			Call(mb.Messages.Awake, mb, null);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			mb.m_Live = true;
			if (!mb.m_Started && !mb.m_StartQueued)
			{
				mb.m_StartQueued = true;
				s_StartQueue.Add(mb);
			}
			Call(mb.Messages.OnEnable, mb, null);
		}

		internal static void Disable(MonoBehaviour mb)
		{
			mb.m_Live = false;
			Call(mb.Messages.OnDisable, mb, null);
		}

		// Runs Awake (first time) and OnEnable for a behaviour that is now on an active object.
		internal static void Activate(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (!mb.m_Awoken)
			{
				Awake(mb);
			}
			if (!mb.m_Destroyed && !mb.m_Live && mb.m_Enabled && go.m_ActiveInHierarchy && !go.m_Destroyed)
			{
				Enable(mb);
			}
		}

		// Brings go's active-in-hierarchy state in line with its own flag and its parent's state, calling the messages on the way.
		// As the engine does, a tree that becomes active is all marked active before any Awake/OnEnable runs (parents first).
		internal static void UpdateActive(GameObject go)
		{
			List<GameObject> activated = new List<GameObject>();
			UpdateActive(go, activated);
			foreach (GameObject g in activated)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed && g.m_ActiveInHierarchy && ReferenceEquals(mb.m_GameObject, g))
					{
						Activate(mb);
					}
				}
			}
		}

		static void UpdateActive(GameObject go, List<GameObject> activated)
		{
			if (go.m_Destroyed || go.m_Building)
			{
				return;
			}
			Transform parent = go.m_Transform.m_Parent;
			bool parentActive = parent == null || parent.m_GameObject.m_ActiveInHierarchy;
			bool active = go.m_ActiveSelf && parentActive;
			if (active == go.m_ActiveInHierarchy)
			{
				return;
			}
			go.m_ActiveInHierarchy = active;
			if (active)
			{
				activated.Add(go);
			}
			else
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed)
					{
						if (mb.m_Live)
						{
							Disable(mb);
						}
						// A deactivated object's coroutines stop.
						CoroutineScheduler.StopAll(mb);
					}
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				UpdateActive(child.m_GameObject, activated);
			}
		}

		// ---- destruction ----

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				DestroyComponent(c);
				return;
			}
			obj.m_Destroyed = true;
			UnregisterAsset(obj);
		}

		static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectTree(child.m_GameObject, into);
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree);
			// OnDisable first, for every enabled behaviour of the tree, then OnDestroy.
			foreach (GameObject go in tree)
			{
				go.m_Destroying = true;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed)
					{
						if (mb.m_Live)
						{
							Disable(mb);
						}
						CoroutineScheduler.StopAll(mb);
					}
				}
			}
			foreach (GameObject go in tree)
			{
				go.m_ActiveInHierarchy = false;
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed && mb.m_Awoken)
					{
						Call(mb.Messages.OnDestroy, mb, null);
					}
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
				}
				go.m_Destroyed = true;
			}
			// Off its parent (or off the roots).
			Transform t = root.m_Transform;
			if (t.m_Parent != null)
			{
				t.m_Parent.RemoveChild(t);
				t.m_Parent = null;
			}
			else
			{
				RemoveRoot(root);
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Live)
				{
					Disable(mb);
				}
				CoroutineScheduler.StopAll(mb);
				if (mb.m_Awoken && !mb.m_Destroyed)
				{
					Call(mb.Messages.OnDestroy, mb, null);
				}
			}
			c.m_Destroyed = true;
			GameObject go = c.m_GameObject;
			if (go != null)
			{
				List<Component> list = go.m_Components;
				for (int i = 0; i < list.Count; i++)
				{
					if (ReferenceEquals(list[i], c))
					{
						list.RemoveAt(i);
						break;
					}
				}
			}
		}

		// Destroys what Destroy asked for during the frame.
		internal static void ProcessPendingDestroys()
		{
			if (s_PendingDestroy.Count == 0)
			{
				return;
			}
			Object[] pending = s_PendingDestroy.ToArray();
			s_PendingDestroy.Clear();
			foreach (Object o in pending)
			{
				o.m_DestroyPending = false;
				DestroyNow(o);
			}
		}

		// Destroys every root object, or those not kept by DontDestroyOnLoad.
		internal static void DestroyRoots(bool keepDontDestroyOnLoad)
		{
			foreach (GameObject go in s_Roots.ToArray())
			{
				if (keepDontDestroyOnLoad && go.m_DontDestroyOnLoad)
				{
					continue;
				}
				DestroyNow(go);
			}
		}

		// ---- find ----

		// includeAll: inactive objects and assets too (Resources.FindObjectsOfTypeAll); otherwise the active scene objects.
		internal static Object[] FindObjects(Type type, bool includeAll, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			if (type != null)
			{
				bool wantGameObjects = type.IsAssignableFrom(typeof(GameObject));
				bool wantComponents = type.IsInterface || typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component));
				foreach (GameObject go in s_GameObjects)
				{
					if (go.m_Destroyed || (!includeAll && !go.m_ActiveInHierarchy))
					{
						continue;
					}
					if (wantGameObjects)
					{
						found.Add(go);
						if (firstOnly) break;
					}
					if (wantComponents)
					{
						foreach (Component c in go.m_Components)
						{
							if (!c.m_Destroyed && type.IsInstanceOfType(c))
							{
								found.Add(c);
								if (firstOnly) break;
							}
						}
						if (firstOnly && found.Count > 0) break;
					}
				}
				if (includeAll)
				{
					foreach (WeakReference<Object> w in s_Assets)
					{
						Object o;
						if (w.TryGetTarget(out o) && !o.m_Destroyed && type.IsInstanceOfType(o))
						{
							found.Add(o);
						}
					}
				}
			}
			// An array of the type asked for, as the engine gives (callers cast it to T[]).
			Type elementType = type != null && typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Object[] result = (Object[])Array.CreateInstance(elementType, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = found[i];
			}
			return result;
		}

		// ---- reset ----

		internal static void Clear()
		{
			s_PendingDestroy.Clear();
			DestroyRoots(false);
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (!go.m_Destroyed)
				{
					DestroyNow(go);
				}
			}
			s_PendingDestroy.Clear();
			s_GameObjects.Clear();
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_Updates.Clear();
			s_LateUpdates.Clear();
			s_FixedUpdates.Clear();
			s_OnGUIs.Clear();
			s_StartQueue.Clear();
			CoroutineScheduler.Clear();
		}
	}
}
