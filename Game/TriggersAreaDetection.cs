/*
 * Trigger-collider area that gathers the Hittables overlapping it. StartTrigger enables every
 * collider on this object and clears earlier results. If a callback is given, Update calls it once
 * the set number of physics steps has passed since arming. Trigger enter and exit messages keep
 * two maps so that a Hittable stays in the zone while any of its colliders still overlaps. Detect
 * returns a snapshot of those Hittables; StopTrigger disables the colliders and clears the results
 * and the rejected set.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggersAreaDetection : PowerAreaDetection
{
    [SerializeField]
    private int _numberOfFrameToDetect = 1;

    private List<Collider> _collidersList;
    /// <summary>
    /// Maps each overlapping collider to the Hittable that owns it, so an exit can be traced back
    /// to its owner.
    /// </summary>
    private Dictionary<Collider, Hittable> _hittablesByColliderInZone;
    /// <summary>
    /// Maps each Hittable to its overlapping colliders. The Hittable is removed only when this set
    /// becomes empty.
    /// </summary>
    private Dictionary<Hittable, HashSet<Collider>> _hittablesInZone;
    private CanDetectCallback _callbackDetect;
    private bool _detecting;
    private int _currentNumberOfFixedUpdate;


    /// <summary>
    /// Ignored only when armed with testRejected. StopTrigger clears this set, so it must be
    /// refilled for each use.
    /// </summary>
    private HashSet<Hittable> _rejecteds = new HashSet<Hittable>();
    private bool _testRejected;

    public void AddRejected(Hittable h)
    {
        _rejecteds.Add(h);
    }


    private void Awake()
    {
        _collidersList = new List<Collider>(GetComponents<Collider>());

        _hittablesByColliderInZone = new Dictionary<Collider, Hittable>();
        _hittablesInZone = new Dictionary<Hittable, HashSet<Collider>>();

        // The colliders stay off until the area is armed.
        EnableTrigger(false);
    }

    private void Update()
    {
        if (InGameScene.Paused)
            return;

        // The callback fires at most once per arming because _detecting is cleared first.
        // FixedUpdate keeps counting during a pause, so after a resume the callback can run on the
        // first Update.
        if (_detecting && _currentNumberOfFixedUpdate >= _numberOfFrameToDetect)
        {
            _detecting = false;
            if (_callbackDetect != null)
            {
                _callbackDetect(this);                
            }
        }
    }

    private void FixedUpdate()
    {
        _currentNumberOfFixedUpdate ++;
    }

    protected void EnableTrigger(bool enabled)
    {
        foreach(Collider c in _collidersList)
        {
            c.enabled = enabled;
        }
    }

    public void StartTrigger()
    {
        StartTrigger(null);
    }


    public delegate void CanDetectCallback(TriggersAreaDetection sender);

    public void StartTrigger(CanDetectCallback callback)
    {
        StartTrigger(callback, false);
    }

    public void StartTrigger(CanDetectCallback callback, bool testRejected)
    {
        EnableTrigger(true);
        // Without a callback, the area just collects contacts until Detect is called.
        _detecting = (callback != null);

        _hittablesInZone.Clear();
        _hittablesByColliderInZone.Clear();

        _testRejected = testRejected;

        _callbackDetect = callback;
        _currentNumberOfFixedUpdate = 0;
    }

    public void StopTrigger()
    {
        EnableTrigger(false);

        _rejecteds.Clear();
        _testRejected = false;

        _hittablesInZone.Clear();
        _hittablesByColliderInZone.Clear();
    }

    public override List<Hittable> Detect()
    {
        return new List<Hittable>(_hittablesInZone.Keys);
    }

    private void OnTriggerEnter(Collider collider)
    {
        // A collider with no Hittable on itself or its ancestors gives null and is not recorded.
        Hittable hittable = FindFirstHittableInParents(collider.transform);

        if (_testRejected && _rejecteds.Contains(hittable))
        {
            return;
        }

        if (hittable != null)
        {
            // Repeated enters from the same collider add no duplicates.
            if (!_hittablesByColliderInZone.ContainsKey(collider))
            {
                _hittablesByColliderInZone.Add(collider, hittable);
            }

            if (!_hittablesInZone.ContainsKey(hittable))
            {
                _hittablesInZone[hittable] = new HashSet<Collider>();
            }
            _hittablesInZone[hittable].Add(collider);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        // Exits from colliders that were never recorded, such as rejected or non-Hittable ones,
        // are ignored.
        if (_hittablesByColliderInZone.ContainsKey(collider))
        {
            Hittable hittable = _hittablesByColliderInZone[collider];
            _hittablesByColliderInZone.Remove(collider);
            _hittablesInZone[hittable].Remove(collider);
            if (_hittablesInZone[hittable].Count == 0)
            {
                _hittablesInZone.Remove(hittable);
            }
        }
    }

    /// <summary>
    /// Walks up the hierarchy one parent at a time and returns the first Hittable found, or null at
    /// the root.
    /// </summary>
    protected Hittable FindFirstHittableInParents(Transform t)
    {
        Hittable hittable = t.GetComponent<Hittable>();

        if (hittable == null && t.parent != null)
        {
            return FindFirstHittableInParents(t.parent);
        }
        else
        {
            return hittable;
        }
    }
}
