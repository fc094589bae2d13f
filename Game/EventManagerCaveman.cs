/*
 * Dispatches gameplay events to registered analyzers. It keeps one list per event kind: hut hits,
 * card collection, coin collection and enemy kills. ReceiveEventData picks a list from the runtime
 * type of the data and then calls ReceiveEventData on each analyzer in that list, in registration
 * order. Data of any other type is ignored.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

public class EventManagerCaveman
{
    /// <summary>
    /// Each list holds an analyzer at most once, because the register methods skip entries that are
    /// already present.
    /// </summary>
    private List<IEventAnalyzerCaveman> _hutHitAnalizers;
    private List<IEventAnalyzerCaveman> _collectCardAnalizers;
    private List<IEventAnalyzerCaveman> _collectCoinsAnalizers;
    private List<IEventAnalyzerCaveman> _enemyKillAnalizers;

	private EventManagerCaveman()
    {
		_hutHitAnalizers = new List<IEventAnalyzerCaveman>();
		_collectCardAnalizers = new List<IEventAnalyzerCaveman>();
        _collectCoinsAnalizers = new List<IEventAnalyzerCaveman>();
        _enemyKillAnalizers = new List<IEventAnalyzerCaveman>();
    }

    private static EventManagerCaveman _instance = null;
    public static EventManagerCaveman Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventManagerCaveman();
            }

            return _instance;
        }
    }

    // == Analizer Registration ==

    public void RegisterHutHitAnalizer(IEventAnalyzerCaveman analizer)
    {
		// Registering the same analyzer twice leaves a single entry, so it is informed once per
		// event.
		if(_hutHitAnalizers.Contains(analizer))
			return;

        _hutHitAnalizers.Add(analizer);
    }
	
	public void RegisterCollectCardAnalizer(IEventAnalyzerCaveman analizer)
    {
		if(_collectCardAnalizers.Contains(analizer))
			return;

        _collectCardAnalizers.Add(analizer);
    }

    public void RegisterCollectCoinsAnalizer(IEventAnalyzerCaveman analizer)
    {
        if (_collectCoinsAnalizers.Contains(analizer))
            return;

        _collectCoinsAnalizers.Add(analizer);
    }
	
	public void RegisterEnemyKillAnalizer(IEventAnalyzerCaveman analizer)
    {
		if(_enemyKillAnalizers.Contains(analizer))
			return;

        _enemyKillAnalizers.Add(analizer);
    }
	
	public void UnregisterHutHitAnalizer(IEventAnalyzerCaveman analizer)
    {
		// Unregistering an analyzer that is not in the list does nothing.
		if(!_hutHitAnalizers.Contains(analizer))
			return;

        _hutHitAnalizers.Remove(analizer);
    }
	
	public void UnregisterCollectCardAnalizer(IEventAnalyzerCaveman analizer)
    {
		if(!_collectCardAnalizers.Contains(analizer))
			return;

        _collectCardAnalizers.Remove(analizer);
    }

    public void UnregisterCollectCoinsAnalizer(IEventAnalyzerCaveman analizer)
    {
        if (!_collectCoinsAnalizers.Contains(analizer))
            return;

        _collectCoinsAnalizers.Remove(analizer);
    }
	
	public void UnregisterEnemyKillAnalizer(IEventAnalyzerCaveman analizer)
    {
		if(!_enemyKillAnalizers.Contains(analizer))
			return;

        _enemyKillAnalizers.Remove(analizer);
    }

	// == EventData Reception ==

    public void ReceiveEventData(EventData eventData) 
    {
    	List<IEventAnalyzerCaveman> analizersList = null;

		// The type checks run in this order and the first match wins. For example, a payload that
		// is none of the four types leaves analizersList null and reaches no one.
		if(eventData is CollectCardEventData)
		{
			// The dispatch works on a copy of the list. An analyzer that registers or unregisters
			// while being informed therefore changes only the stored list, so the loop does not
			// fail on a modified collection.
			analizersList = new List<IEventAnalyzerCaveman>(_collectCardAnalizers);
		}
		else if(eventData is CollectCoinEventData)
		{
			analizersList = new List<IEventAnalyzerCaveman>(_collectCoinsAnalizers);
		}
		else if(eventData is HutEventData)
		{
			analizersList = new List<IEventAnalyzerCaveman>(_hutHitAnalizers);
		}
		else if(eventData is PowerKillEventData)
		{
			analizersList = new List<IEventAnalyzerCaveman>(_enemyKillAnalizers);
		}
			
    	if(analizersList != null){
			InformList(analizersList, eventData);	
		}
    }

    private void InformList(List<IEventAnalyzerCaveman> analizersList, EventData evenData)
    {
		foreach(IEventAnalyzerCaveman analizer in analizersList)
		{
			analizer.ReceiveEventData(evenData);
		}
    }
}
