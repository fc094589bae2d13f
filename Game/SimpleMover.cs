/*
 * Moves its object in a straight line to a target at a given speed (units per second), a step each
 * frame, and fires hasFinishedEvent once it is there.
 */
using System;
using UnityEngine;

public class SimpleMover : MonoBehaviour
{
    public event Action<GameObject> hasFinishedEvent;

    private Vector3 _target = Vector3.zero;
    private float _speed = 0.0f;
    private bool _moving = false;

    public void MoveTo(Vector3 target, float speed)
    {
        _target = target;
        _speed = speed;
        _moving = true;
    }

    private void Update()
    {
        if (!_moving)
        {
            return;
        }

        Vector3 toTarget = _target - transform.position;
        float distance = toTarget.magnitude;
        float step = _speed * Time.deltaTime;

        if (distance <= step)
        {
            transform.position = _target;
            _moving = false;
            if (hasFinishedEvent != null)
            {
                hasFinishedEvent(gameObject);
            }
        }
        else
        {
            transform.position = transform.position + toTarget * (step / distance);
        }
    }
}
