/*
 * A pool of GameObjects copied from one prefab. Start makes PoolSize copies (Object.Instantiate),
 * puts them under the owner, runs the initializer on each and keeps them free. GetInstance hands
 * out a free copy (making a new one when the pool is auto-growable, else null once all are in
 * use) and runs the getter on it; DisposeInstance runs the dispose callback and frees it again.
 * An auto-disposable pool gives each copy an AutoDisposablePooledObject pointing back to it, so
 * the copy can return itself. The fields are set in the inspector or through the properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class Pool
{
    public delegate void Initializer(GameObject go);
    public delegate void DisposeCallback(GameObject go);

    [SerializeField]
    private GameObject _prefab;
    [SerializeField]
    private int _poolSize = 10;
    [SerializeField]
    private bool _autoGrowablePool = true;
    [SerializeField]
    private bool _autoDisposablePool = false;

    private GameObject _owner;
    private Initializer _initializer;
    private Initializer _getter;
    private Initializer _disposer;
    private bool _started = false;

    // Every copy made by this pool, free or in use.
    private List<GameObject> _instances = new List<GameObject>();
    private Queue<GameObject> _freeInstances = new Queue<GameObject>();
    private List<GameObject> _activeInstances = new List<GameObject>();

    public GameObject Prefab
    {
        get { return _prefab; }
        set { _prefab = value; }
    }

    public int PoolSize
    {
        get { return _poolSize; }
        set { _poolSize = value; }
    }

    public bool AutoGrowablePool
    {
        get { return _autoGrowablePool; }
        set { _autoGrowablePool = value; }
    }

    public bool AutoDisposablePool
    {
        get { return _autoDisposablePool; }
        set { _autoDisposablePool = value; }
    }

    // The copies handed out by GetInstance and not disposed yet.
    public ICollection<GameObject> ActiveInstances
    {
        get { return new ReadOnlyCollection<GameObject>(_activeInstances); }
    }

    public static void ActivateBasicFunction(GameObject go)
    {
        go.SetActive(true);
    }

    public static void DeactivateBasicFunction(GameObject go)
    {
        go.SetActive(false);
    }

    /// Makes the first PoolSize copies. The initializer runs once on each new copy, the getter each
    /// time a copy is handed out, the disposer each time one comes back; any of them may be null.
    /// Starting an already started pool only replaces the callbacks.
    public void Start(GameObject owner, Initializer initializer, Initializer getter, Initializer disposer)
    {
        _owner = owner;
        _initializer = initializer;
        _getter = getter;
        _disposer = disposer;

        if (_started)
        {
            return;
        }
        _started = true;

        if (_prefab == null)
        {
            Debug.LogError("[Pool] The pool of " + (owner != null ? owner.name : "nobody") + " has no prefab.");
            return;
        }

        for (int i = 0; i < _poolSize; i++)
        {
            _freeInstances.Enqueue(CreateInstance());
        }
    }

    public GameObject GetInstance()
    {
        if (!_started)
        {
            Debug.LogError("[Pool] GetInstance called before Start.");
            return null;
        }

        GameObject go = null;
        while (_freeInstances.Count > 0)
        {
            GameObject candidate = _freeInstances.Dequeue();
            if (candidate != null)
            {
                go = candidate;
                break;
            }
            // A copy destroyed with its scene is dropped.
            _instances.Remove(candidate);
        }

        if (go == null)
        {
            if (!_autoGrowablePool || _prefab == null)
            {
                return null;
            }
            go = CreateInstance();
        }

        _activeInstances.Add(go);
        if (_getter != null)
        {
            _getter(go);
        }
        return go;
    }

    public void DisposeInstance(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        if (!_activeInstances.Remove(go))
        {
            Debug.LogWarning("[Pool] " + go.name + " is not in use in the pool of " + (_prefab != null ? _prefab.name : "no prefab") + ".");
            return;
        }

        if (_disposer != null)
        {
            _disposer(go);
        }
        _freeInstances.Enqueue(go);
    }

    /// Disposes every copy in use for which the predicate answers true.
    public void DisposeAll(Predicate<GameObject> predicate)
    {
        foreach (GameObject go in _activeInstances.ToArray())
        {
            if (go != null && predicate(go))
            {
                DisposeInstance(go);
            }
        }
    }

    /// Calls the action on every copy of the pool, in use or free.
    public void ApplyOnAll(Action<GameObject> action)
    {
        foreach (GameObject go in _instances.ToArray())
        {
            if (go != null)
            {
                action(go);
            }
        }
    }

    private GameObject CreateInstance()
    {
        GameObject go = Object.Instantiate(_prefab) as GameObject;
        if (_owner != null)
        {
            go.transform.parent = _owner.transform;
        }

        if (_autoDisposablePool)
        {
            AutoDisposablePooledObject pooled = go.GetComponent<AutoDisposablePooledObject>();
            if (pooled == null)
            {
                pooled = go.AddComponent<AutoDisposablePooledObject>();
            }
            pooled.ThePool = this;
        }

        _instances.Add(go);
        if (_initializer != null)
        {
            _initializer(go);
        }
        return go;
    }
}
