/*
 * Indexes the hit-feedback components of one game object by their concrete type when it is built,
 * and plays one feedback at a time. PlayHitFeedback stops whatever feedback played last, then
 * triggers the requested type and remembers it as the current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HitFeedbackManager
{
    private GameObject gameObject;
    private AbstractCharacterHitFeedback _currentFeedback;
    private Dictionary<Type, AbstractCharacterHitFeedback> _availableHitFeedback = new Dictionary<Type, AbstractCharacterHitFeedback>();


    public HitFeedbackManager(GameObject go)
    {
        gameObject = go;

        AbstractCharacterHitFeedback[] feedbacks = gameObject.GetComponents<AbstractCharacterHitFeedback>();
        foreach (AbstractCharacterHitFeedback feedback in feedbacks) {
            _availableHitFeedback[feedback.GetType()] = feedback;
        }
    }

    public TFeedback PlayHitFeedback<TFeedback>() where TFeedback : AbstractCharacterHitFeedback
    {
        // The previous feedback is stopped even when the requested type turns out to be missing,
        // and _currentFeedback then still points to it.
        if (_currentFeedback != null)
        {
            _currentFeedback.Stop();
        }

        AbstractCharacterHitFeedback feedback =  GetHitFeedback<TFeedback>();
        if (feedback == null) 
        { 
            return null; 
        } 
        
        feedback.Hit();
        _currentFeedback = feedback;
        
        // The cast holds because the entry was stored under exactly typeof(TFeedback).
        return (TFeedback)feedback;
    }


    private AbstractCharacterHitFeedback GetHitFeedback<TFeedback>() where TFeedback : AbstractCharacterHitFeedback
    {
        // Verify that the controller is available
        Type typeOfHitFeedback = typeof(TFeedback);
        if (!_availableHitFeedback.ContainsKey(typeOfHitFeedback))
        {
            Debug.LogWarning("[Character][Feedback] " + typeOfHitFeedback + " is not an available feedback for the character! Did you forget to add the script to the character game object?");
            return null;
        }

        return _availableHitFeedback[typeOfHitFeedback];
    }
}
