/*
 * A Pool whose copies in use are numbered 0, 1, 2...: reading this[i] takes copies from the pool
 * until copy i is in use and returns it (null when the pool has no more). Setting NbInUseInstance
 * gives back to the pool every copy numbered from that count on, the last ones first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrderedPoolWrapper
{
    [SerializeField]
    private Pool _pool = new Pool();

    private List<GameObject> _inUse = new List<GameObject>();

    public void Start(GameObject owner, Pool.Initializer initializer, Pool.Initializer getter, Pool.Initializer disposer)
    {
        _pool.Start(owner, initializer, getter, disposer);
    }

    public GameObject this[int index]
    {
        get
        {
            if (index < 0)
            {
                return null;
            }
            while (_inUse.Count <= index)
            {
                GameObject go = _pool.GetInstance();
                if (go == null)
                {
                    return null;
                }
                _inUse.Add(go);
            }
            return _inUse[index];
        }
    }

    public int NbInUseInstance
    {
        get { return _inUse.Count; }
        set
        {
            int count = Mathf.Max(value, 0);
            while (_inUse.Count > count)
            {
                int lastIndex = _inUse.Count - 1;
                GameObject go = _inUse[lastIndex];
                _inUse.RemoveAt(lastIndex);
                _pool.DisposeInstance(go);
            }
        }
    }
}
