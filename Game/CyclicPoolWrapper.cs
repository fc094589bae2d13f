/*
 * A Pool whose copies are reused in turn: GetInstance takes a free copy, or, when every copy is in
 * use and the pool cannot grow, takes back the one handed out longest ago and hands it out again.
 * DisposeInstance frees the copy handed out longest ago (floating texts end in the order they
 * started).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CyclicPoolWrapper
{
    [SerializeField]
    private Pool _pool = new Pool();

    // Copies in use, the oldest first.
    private Queue<GameObject> _inUse = new Queue<GameObject>();

    public void Start(GameObject owner, Pool.Initializer initializer, Pool.Initializer getter, Pool.Initializer disposer)
    {
        _pool.Start(owner, initializer, getter, disposer);
    }

    public GameObject GetInstance()
    {
        GameObject go = _pool.GetInstance();
        if (go == null && _inUse.Count > 0)
        {
            _pool.DisposeInstance(_inUse.Dequeue());
            go = _pool.GetInstance();
        }

        if (go != null)
        {
            _inUse.Enqueue(go);
        }
        return go;
    }

    public void DisposeInstance()
    {
        if (_inUse.Count > 0)
        {
            _pool.DisposeInstance(_inUse.Dequeue());
        }
    }
}
