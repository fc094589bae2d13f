/*
 * Holds a named set of stats for a loot generator, saving only parallel lists of stat Guid strings
 * and names and rebuilding a name-to-StatInfo map at runtime. CreateStat registers a new stat in
 * the shared StatDatabase and appends its Guid and name, while LoadAllStats, run from OnEnable,
 * looks each saved Guid up in that database to refill the map. Index i of _guids and _names pairs
 * one Guid with one name, and most lookups here are linear scans over those lists. Generate
 * returns null here, so GenerateList yields an empty list unless a subclass overrides Generate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StatItemGen : LootItemGen
{
    /// <summary>
    /// Caches a stat with its runtime type and content type, read once at construction; assigning
    /// Stat later does not refresh them.
    /// </summary>
    public class StatInfo
    {
        public StatInfo() { }

        public StatInfo(IStat stat)
        {
            Stat = stat;
            Type = stat.GetType();
            ContentType = stat.GetContentType();
        }

        public IStat Stat { get; set; }
        public Type Type { get; set; }
        public Type ContentType { get; set; }
    }

    [SerializeField]
    private List<string> _guids;
    [SerializeField]
    private List<string> _names;

    /// <summary>
    /// Not serialized; empty until LoadAllStats or CreateStat fills it.
    /// </summary>
    private Dictionary<string, StatInfo> _statsDictionaryByName;

    private bool _isLoaded = false;

    public StatItemGen()
    {
        _guids = new List<string>();
        _names = new List<string>();
        _statsDictionaryByName = new Dictionary<string, StatInfo>();
    }

    public List<string> Guids
    {
        get { return _guids; }
        set { _guids = value; }
    }
    public List<string> Names
    {
        get { return _names; }
        set { _names = value; }
    }

    public bool IsLoaded()
    {
        return _isLoaded;
    }

    /// <summary>
    /// Builds a Guid-to-name map from the parallel lists. Any exception, such as Names being
    /// shorter or a repeated Guid, stops the loop; the error is logged and the pairs added so far
    /// are returned.
    /// </summary>
    public Dictionary<string, string> fillNamesDictionaryByGuid()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();

        try
        {
            for (int i = 0; i < Guids.Count; i++)
            {
                dictionary.Add(Guids[i], Names[i]);
            }
        }
        catch (Exception) 
        { 
            Debug.LogError("KeysList.Count is not equal to ValuesList.Count. It shouldn't happen!"); 
        }

        return dictionary;
    }

    /// <summary>
    /// Same as above with the name as key, so a repeated name also ends the loop early.
    /// </summary>
    public Dictionary<string, string> fillGuidDictionaryByName()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();

        try
        {
            for (int i = 0; i < Guids.Count; i++)
            {
                dictionary.Add(Names[i], Guids[i]);
            }
        }
        catch (Exception)
        {
            Debug.LogError("KeysList.Count is not equal to ValuesList.Count. It shouldn't happen!");
        }

        return dictionary;
    }

    public Dictionary<string, StatInfo> Stats
    {
        get { return _statsDictionaryByName; }
    }

    public StatInfo GetStatInfoFromName(string name)
    {
        StatInfo statInfo = null;
        if (_statsDictionaryByName.ContainsKey(name))
        {
            statInfo = _statsDictionaryByName[name];
        }
        return statInfo;
    }

    /// <summary>
    /// Linear search; StatInfo doesn't override Equals, so only the same StatInfo instance matches.
    /// Returns null when absent.
    /// </summary>
    public string GetStatName(StatInfo statInfo)
    {
        foreach(KeyValuePair<string, StatItemGen.StatInfo> item in _statsDictionaryByName)
        {
            if(item.Value.Equals(statInfo))
            {
                return item.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces the stat only when the name exists and the new value's runtime type is exactly the
    /// stored Type, so a subclass is rejected; otherwise nothing happens. _guids is not updated, so
    /// the saved list still holds the old Guid.
    /// </summary>
    public void SetStatFromName(string name, IStat newValue)
    {
        if ((_statsDictionaryByName.ContainsKey(name))
            && (newValue.GetType().Equals(_statsDictionaryByName[name].Type)))
        {
            _statsDictionaryByName[name].Stat = newValue;
        }
    }

    /// <summary>
    /// The loop doesn't stop at a match, so the last one wins: with guids [a, b, a] and names [x,
    /// y, z], asking for a gives z. Returns null when absent.
    /// </summary>
    public string GetNameFromGuid(string guid)
    {
        string result = null;
        for (int i = 0; i < _guids.Count; i++)
        {
            if (_guids[i].Equals(guid))
            {
                result = _names[i];
            }
        }
        return result;
    }

    public string GetGuidFromName(string name)
    {
        string result = null;
        for (int i = 0; i < _names.Count; i++)
        {
            if (_names[i].Equals(name))
            {
                result = _guids[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Like GetNameFromGuid, returns the last matching index, or -1 when none matches.
    /// </summary>
    public int GetIndexByGuid(string guid)
    {
        int result = -1;

        for (int i = 0; i < _guids.Count; i++)
        {
            if (_guids[i] == guid)
            {
                result = i;
            }
        }

        return result;
    }

    public int GetIndexByName(string name)
    {
        int result = -1;

        for (int i = 0; i < _names.Count; i++)
        {
            if (_names[i] == name)
            {
                result = i;
            }
        }

        return result;
    }

    public virtual void CreateAllStats()
    {
    }

    /// <summary>
    /// The Guid and name are appended before the map Add, so a repeated name throws
    /// ArgumentException after both lists have already grown.
    /// </summary>
    public void CreateStat<T>(string name)
        where T : IStat, new()
    {
        IStat stat = StatDatabase.GetInstance().CreateStat<T>();
        _guids.Add(stat.Guid);
        _names.Add(name);
        StatInfo sinfo = new StatInfo(stat);
        _statsDictionaryByName.Add(name, sinfo);
    }

    /// <summary>
    /// The name must already exist; otherwise GetIndexByName yields -1 and the indexing throws. The
    /// previous stat stays registered in StatDatabase.
    /// </summary>
    public void ReplaceStat(string name, IStat stat)
    {
        int idx = GetIndexByName(name);
        _guids[idx] = stat.Guid;
        _names[idx] = name;
        _statsDictionaryByName[name] = new StatInfo(stat);
    }
    
    /// <summary>
    /// An unknown name makes GetStatInfoFromName return null, so this throws
    /// NullReferenceException.
    /// </summary>
    public virtual IStat GetStat(string name)
    {
        return GetStatInfoFromName(name).Stat;
    }

    /// <summary>
    /// A Guid missing from the database gives a null stat, and the StatInfo constructor then throws
    /// on stat.GetType(). The map isn't cleared first, so a second call throws on the first
    /// repeated name; _isLoaded is set only after every entry succeeds.
    /// </summary>
    public void LoadAllStats()
    {
        for (int i = 0; i < _guids.Count; i++)
        {
            IStat s = StatDatabase.GetInstance().GetStatFromGUID(_guids[i]);

            string name = GetNameFromGuid(_guids[i]);
            _statsDictionaryByName.Add(name, new StatInfo(s));
        }
        _isLoaded = true;
    }

    /// <summary>
    /// True only when every stat is fixed; an empty set counts as specific.
    /// </summary>
    public override bool IsSpecific()
    {
        foreach (string key in _statsDictionaryByName.Keys)
        {
            if (_statsDictionaryByName[key].Stat.IsFixed() == false)
            {
                return false;
            }
        }
        return true;
    }

    public override LootItem Generate()
    {
        return null;
    }

    public override List<LootItem> GenerateList()
    {
        List<LootItem> result = new List<LootItem>(1);

        LootItem lootItem = Generate();

        if (lootItem != null)
        {
            result.Add(lootItem);
        }

        return result;
    }

    /// <summary>
    /// Only stats whose content type is int, float, double or string are printed; others, such as
    /// the bool of RandomStatBool, are skipped.
    /// </summary>
    public override string ToString()
    {
        string result = string.Empty;

        foreach (string key in _statsDictionaryByName.Keys)
        {
            Type type = _statsDictionaryByName[key].ContentType;

            if (type == typeof(int))
            {
                IStat<int, FixedStat<int>> s = _statsDictionaryByName[key].Stat as IStat<int, FixedStat<int>>;
                result += key + " : " + s.GetValue() + "\tGuid : " + s.Guid + "\n";
            }
            else if (type == typeof(float))
            {
                IStat<float, FixedStat<float>> s = _statsDictionaryByName[key].Stat as IStat<float, FixedStat<float>>;
                result += key + " : " + s.GetValue() + "\tGuid : " + s.Guid + "\n";
            }
            else if (type == typeof(double))
            {
                IStat<double, FixedStat<double>> s = _statsDictionaryByName[key].Stat as IStat<double, FixedStat<double>>;
                result += key + " : " + s.GetValue() + "\tGuid : " + s.Guid + "\n";
            }
            else if (type == typeof(string))
            {
                IStat<string, FixedStat<string>> s = _statsDictionaryByName[key].Stat as IStat<string, FixedStat<string>>;
                result += key + " : " + s.GetValue() + "\tGuid : " + s.Guid + "\n";
            }
        }

        return result;
    }

    /// <summary>
    /// When Unity invokes this message, the name map is rebuilt from the serialized Guid and name
    /// lists.
    /// </summary>
    private void OnEnable()
    {
        LoadAllStats();
    }
}
