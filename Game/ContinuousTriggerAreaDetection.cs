/*
 * Reports each Hittable whose collider enters this object's trigger, once per detection window.
 * Awake turns the collider into a disabled trigger. StartDetection stores a callback and enables
 * the collider, and StopDetection clears the callback, disables the collider and forgets every
 * recorded Hittable. In between, OnTriggerEnter records a new Hittable and subscribes to its death
 * event so a dead one drops out of the set. It then passes the Hittable to the stored callback and
 * to hittableHasCollidedEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class ContinuousTriggerAreaDetection : MonoBehaviour
{
    #region Unity API

    Collider _collider;
    private HashSet<Hittable> _alreadyHitHittables = new HashSet<Hittable>();
    System.Action<Hittable> _hittableHasCollidedCallback;

    void Awake()
    {
        _collider = GetComponent<Collider>();
        _collider.enabled = false;
        _collider.isTrigger = true;
    }

    public void StartDetection(System.Action<Hittable> hittableHasCollidedCallback)
    {
        _hittableHasCollidedCallback = hittableHasCollidedCallback;
        _collider.enabled = true;
    }

    public void StopDetection()
    {
        _hittableHasCollidedCallback = null;
        _collider.enabled = false;
        foreach (Hittable alreadyHitHittable in _alreadyHitHittables)
        {
            alreadyHitHittable.onHittableDiedEvent -= HittableHasDied;
        }
        _alreadyHitHittables.Clear();
    }

    void OnTriggerEnter(Collider collider)
    {
        // The lookup goes up to the parent Hittable, so a Hittable with several child colliders is
        // found once and later colliders are skipped by the set check.
        Hittable newlyHitHitable = collider.transform.GetComponentInParent<Hittable>();

        if (newlyHitHitable == null || _alreadyHitHittables.Contains(newlyHitHitable))
            return;

        _alreadyHitHittables.Add(newlyHitHitable);
        newlyHitHitable.onHittableDiedEvent += HittableHasDied;

        OnCollisionWithHittable(newlyHitHitable);
    }
    #endregion

    void HittableHasDied(Hittable alreadyHitHittable)
    {
        alreadyHitHittable.onHittableDiedEvent -= HittableHasDied;
        _alreadyHitHittables.Remove(alreadyHitHittable);
    }

    void OnCollisionWithHittable(Hittable newlyHitHittable)
    {
        if (_hittableHasCollidedCallback != null)
        {
            _hittableHasCollidedCallback(newlyHitHittable);
        }

        if (hittableHasCollidedEvent != null)
        {
            hittableHasCollidedEvent(newlyHitHittable);
        }
    }

    public event System.Action<Hittable> hittableHasCollidedEvent;
}
