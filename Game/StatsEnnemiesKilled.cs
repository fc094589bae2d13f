/*
 * Keeps persistent kill statistics. PowerKillAnalizer joins EventManagerCaveman's enemy-kill
 * analyzers, and StatsEnnemiesKilled listens to it. Each kill event becomes one increment of a
 * per-type counter and one increment of "Ennemies_killed" in the E_DICT_STATS store. The event is
 * forwarded through Handler only after both writes, so any subscriber sees counts that already
 * include the kill.
 */
using System;
using UnityEngine;

public class PowerKillAnalizer : EventAnalizerCaveman
{
    /// <summary>
    /// Adds this analyzer to the manager's enemy-kill list; Unregister removes it.
    /// </summary>
    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterEnemyKillAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterEnemyKillAnalizer(this);
    }
}

public class StatsEnnemiesKilled
{
    private PowerKillAnalizer analyzer;

    public event EventAnalyzerHandlerCaveman Handler;

    public StatsEnnemiesKilled()
    {
        // We register the events
        analyzer = new PowerKillAnalizer();
        // The analyzer is kept in a field, so this subscription lasts as long as the statistics
        // object.
        analyzer.Handler += new EventAnalyzerHandlerCaveman(SpecificReceiveEventData);
    }

    public void SpecificReceiveEventData(IEventAnalyzerCaveman sender, EventData dataObject)
    {
        PowerKillEventData powerKillEvent = dataObject as PowerKillEventData;

        string characterTypeName = string.Empty;

        // Types are grouped by a substring of the enum name and tested in this order, so the first
        // match decides the counter.
        if (powerKillEvent.CharacType.ToString().Contains("HUMAN"))
        {
            characterTypeName = "E_HUMAN";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("TIGER"))
        {
            characterTypeName = "E_SAVERTOOTH_TIGERS";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("TRICERATOPS"))
        {
            characterTypeName = "E_TRICERATOPS";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("MAMMOTH"))
        {
            characterTypeName = "E_MAMMOTH";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("T_REX"))
        {
            characterTypeName = "E_T_REX";
        }
        else
        {
            // Unknown types are neither counted nor forwarded to Handler.
            Debug.LogError("[StatsEnnemiesKilled] No such type: " + powerKillEvent.CharacType.ToString());
            return;
        }

        int storedValue = 0;
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, characterTypeName + "_killed", out storedValue);
        // This is a read-modify-write: a stored 41 becomes 42.
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, characterTypeName + "_killed", storedValue + 1);

        int storeEnnemiesKilled = 0;
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, "Ennemies_killed", out storeEnnemiesKilled);
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, "Ennemies_killed", storeEnnemiesKilled + 1);

        // Propagate the data to potential observer
        if (Handler != null)
            Handler(sender, dataObject);
    }
}
