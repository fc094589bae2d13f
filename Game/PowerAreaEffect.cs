/*
 * Base for area effects. It holds the gameplay effect that subclasses apply and an end event that
 * they raise through EndEvent once finished.
 */
using UnityEngine;

public abstract class PowerAreaEffect : MonoBehaviour
{
    public PowerGameplayEffect gameplayEffect;

    public event EndedEventHandler end;

    public void EndEvent(GameObject go)
    {
        if (end != null)
        {
            end(go);
        }
    }

    public abstract void StartAreaEffect();

    public virtual void StopAreaEffect()
    {
    }

    public delegate void EndedEventHandler(GameObject go);
}
