// Stand-in for the Unity engine's scene bookkeeping (not a public engine class): the live objects, activation (Awake/OnEnable/OnDisable), destruction and the Find queries.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineWorld
	{
		// Every live GameObject in creation order; destroyed ones are dropped at the end of the frame.
		internal static readonly List<GameObject> _gameObjects = new List<GameObject>();
		// GameObjects without a parent.
		internal static readonly List<GameObject> _roots = new List<GameObject>();
		// Every MonoBehaviour attached to a GameObject, and those that have each per-frame message.
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> _updates = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> _lateUpdates = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> _fixedUpdates = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> _onGUIs = new List<MonoBehaviour>();
		// Enabled behaviours whose Start has not run yet.
		internal static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
		// Objects given to Destroy, destroyed at the end of the frame.
		internal static readonly List<Object> _pendingDestroy = new List<Object>();
		// Loaded objects that are not part of the scene (materials, text assets, scriptable objects...).
		static readonly List<WeakReference<Object>> _assets = new List<WeakReference<Object>>();
		static int _assetsAtLastPrune;

		internal static void RegisterAsset(Object asset)
		{
			_assets.Add(new WeakReference<Object>(asset));
			if (_assets.Count > 2 * _assetsAtLastPrune + 256)
			{
				PruneAssets();
			}
		}

		internal static void UnregisterAsset(Object asset)
		{
			_assets.RemoveAll(w => { Object o; return !w.TryGetTarget(out o) || ReferenceEquals(o, asset); });
		}

		internal static void PruneAssets()
		{
			_assets.RemoveAll(w => { Object o; return !w.TryGetTarget(out o) || o._destroyed; });
			_assetsAtLastPrune = _assets.Count;
		}

		internal static void RegisterGameObject(GameObject go)
		{
			_gameObjects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			MessageTable m = mb.Messages;
			_behaviours.Add(mb);
			if (m.Update != null) _updates.Add(mb);
			if (m.LateUpdate != null) _lateUpdates.Add(mb);
			if (m.FixedUpdate != null) _fixedUpdates.Add(mb);
			if (m.OnGUI != null) _onGUIs.Add(mb);
		}

		internal static void RemoveRoot(GameObject go)
		{
			for (int i = 0; i < _roots.Count; i++)
			{
				if (ReferenceEquals(_roots[i], go))
				{
					_roots.RemoveAt(i);
					return;
				}
			}
		}

		// Drops destroyed objects from the lists (outside the frame's loops).
		internal static void Compact()
		{
			_gameObjects.RemoveAll(g => g._destroyed);
			_behaviours.RemoveAll(b => b._destroyed);
			_updates.RemoveAll(b => b._destroyed);
			_lateUpdates.RemoveAll(b => b._destroyed);
			_fixedUpdates.RemoveAll(b => b._destroyed);
			_onGUIs.RemoveAll(b => b._destroyed);
			_startQueue.RemoveAll(b => b._destroyed);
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
			mb._awoken = true;
			Call(mb.Messages.Awake, mb, null);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			mb._live = true;
			if (!mb._startCalled && !mb._startQueued)
			{
				mb._startQueued = true;
				_startQueue.Add(mb);
			}
			Call(mb.Messages.OnEnable, mb, null);
		}

		internal static void Disable(MonoBehaviour mb)
		{
			mb._live = false;
			Call(mb.Messages.OnDisable, mb, null);
		}

		// Runs Awake (first time) and OnEnable for a behaviour that is now on an active object.
		internal static void Activate(MonoBehaviour mb)
		{
			GameObject go = mb._gameObject;
			if (!mb._awoken)
			{
				Awake(mb);
			}
			if (!mb._destroyed && !mb._live && mb._enabled && go._activeInHierarchy && !go._destroyed)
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
				foreach (Component c in g._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed && g._activeInHierarchy && ReferenceEquals(mb._gameObject, g))
					{
						Activate(mb);
					}
				}
			}
		}

		static void UpdateActive(GameObject go, List<GameObject> activated)
		{
			if (go._destroyed || go._building)
			{
				return;
			}
			Transform parent = go._transform._parent;
			bool parentActive = parent == null || parent._gameObject._activeInHierarchy;
			bool active = go._activeSelf && parentActive;
			if (active == go._activeInHierarchy)
			{
				return;
			}
			go._activeInHierarchy = active;
			if (active)
			{
				activated.Add(go);
			}
			else
			{
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed)
					{
						if (mb._live)
						{
							Disable(mb);
						}
						// A deactivated object's coroutines stop.
						CoroutineScheduler.StopAll(mb);
					}
				}
			}
			foreach (Transform child in go._transform._children.ToArray())
			{
				UpdateActive(child._gameObject, activated);
			}
		}

		// ---- destruction ----

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed)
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
			obj._destroyed = true;
			UnregisterAsset(obj);
		}

		static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go._transform._children)
			{
				CollectTree(child._gameObject, into);
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree);
			// OnDisable first, for every enabled behaviour of the tree, then OnDestroy.
			foreach (GameObject go in tree)
			{
				go._destroying = true;
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed)
					{
						if (mb._live)
						{
							Disable(mb);
						}
						CoroutineScheduler.StopAll(mb);
					}
				}
			}
			foreach (GameObject go in tree)
			{
				go._activeInHierarchy = false;
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed && mb._awoken)
					{
						Call(mb.Messages.OnDestroy, mb, null);
					}
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go._components)
				{
					c._destroyed = true;
				}
				go._destroyed = true;
			}
			// Off its parent (or off the roots).
			Transform t = root._transform;
			if (t._parent != null)
			{
				t._parent.RemoveChild(t);
				t._parent = null;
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
				if (mb._live)
				{
					Disable(mb);
				}
				CoroutineScheduler.StopAll(mb);
				if (mb._awoken && !mb._destroyed)
				{
					Call(mb.Messages.OnDestroy, mb, null);
				}
			}
			c._destroyed = true;
			GameObject go = c._gameObject;
			if (go != null)
			{
				List<Component> list = go._components;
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
			if (_pendingDestroy.Count == 0)
			{
				return;
			}
			Object[] pending = _pendingDestroy.ToArray();
			_pendingDestroy.Clear();
			foreach (Object o in pending)
			{
				o._destroyPending = false;
				DestroyNow(o);
			}
		}

		// Destroys every root object, or those not kept by DontDestroyOnLoad.
		internal static void DestroyRoots(bool keepDontDestroyOnLoad)
		{
			foreach (GameObject go in _roots.ToArray())
			{
				if (keepDontDestroyOnLoad && go._dontDestroyOnLoad)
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
				foreach (GameObject go in _gameObjects)
				{
					if (go._destroyed || (!includeAll && !go._activeInHierarchy))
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
						foreach (Component c in go._components)
						{
							if (!c._destroyed && type.IsInstanceOfType(c))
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
					foreach (WeakReference<Object> w in _assets)
					{
						Object o;
						if (w.TryGetTarget(out o) && !o._destroyed && type.IsInstanceOfType(o))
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
			_pendingDestroy.Clear();
			DestroyRoots(false);
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (!go._destroyed)
				{
					DestroyNow(go);
				}
			}
			_pendingDestroy.Clear();
			_gameObjects.Clear();
			_roots.Clear();
			_behaviours.Clear();
			_updates.Clear();
			_lateUpdates.Clear();
			_fixedUpdates.Clear();
			_onGUIs.Clear();
			_startQueue.Clear();
			CoroutineScheduler.Clear();
		}
	}
}
