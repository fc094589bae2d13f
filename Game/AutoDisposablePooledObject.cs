/*
 * Lets a pooled GameObject return itself: AutoDispose hands it to the assigned Pool, or does
 * nothing if none is set.
 */
using UnityEngine;

public class AutoDisposablePooledObject : MonoBehaviour
{
    private Pool thePool;

    public Pool ThePool
    {
        set { thePool = value; }
        get { return thePool; }
    }

    public void AutoDispose()
    {
        if (thePool != null)
            thePool.DisposeInstance(this.gameObject);
    }
}
