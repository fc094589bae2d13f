/*
 * Keeps one in-memory registry of stats, indexed both by Guid and by stat object so each can be
 * looked up from the other. The shared instance is built on the first GetInstance call, and its
 * constructor at once loads stats from an XML text resource through XMLParser and StatList.
 * CreateStat, both DestroyStat overloads and FillMapWithList each write or remove entries in the
 * two dictionaries together, which keeps them mirror images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo.Utils;

public class StatDatabase
{
    /// <summary>
    /// Guid to stat; each entry has its reverse in _guidDictionaryByStat.
    /// </summary>
    private Dictionary<Guid, IStat> _statDictionaryByGuid;
    /// <summary>
    /// Keyed by the stat object; for stat classes that don't override Equals, a lookup matches only
    /// the same instance.
    /// </summary>
    private Dictionary<IStat, Guid> _guidDictionaryByStat;

    public StatDatabase()
    {
        _statDictionaryByGuid = new Dictionary<Guid, IStat>();
        _guidDictionaryByStat = new Dictionary<IStat, Guid>();

        // Loading runs inside the constructor, so both dictionaries must exist before this call;
        // if the resource can't be read, the database starts empty instead of failing.
        Deserialize();
    }
    
    private static StatDatabase _instance = null;
    /// <summary>
    /// Creates the shared database on the first call; every later call returns that same object, so
    /// all created or loaded stats live in one registry.
    /// </summary>
    public static StatDatabase GetInstance()
    {
        if (_instance == null)
        {
            _instance = new StatDatabase();
        }
        return _instance;
    }

    /// <summary>
    /// The string is parsed to a Guid first, so a null or malformed string throws before any
    /// lookup; a well-formed but unknown Guid returns null.
    /// </summary>
    public IStat GetStatFromGUID(string guid)
    {
        IStat stat = null;
        Guid id = new Guid(guid);
        if (_statDictionaryByGuid.ContainsKey(id))
        {
            stat = _statDictionaryByGuid[id];
        }
        return stat;
    }

    /// <summary>
    /// Returns the Guid in its default string form, or null when the stat isn't registered.
    /// </summary>
    public string GetStatGUID(IStat stat)
    {
        String guid = null;
        if (_guidDictionaryByStat.ContainsKey(stat))
        {
            guid = _guidDictionaryByStat[stat].ToString();
        }

        return guid;
    }

	// Pour crï¿½er une stat
    public T CreateStat<T>()
        where T : IStat, new()
    {
        // CreateNewGuid retries until the value is absent from the registry, so the Guid key can't
        // collide in the Add calls below.
        Guid newGuid = CreateNewGuid(); //on crï¿½e un nouveau guid

        T res;
        res = default(T);

        if(res != null)
        {
            res = default(T);
        }
        else
        {
            res = new T();
        }

        // This Guid string is what StatItemGen saves and later hands back to GetStatFromGUID.
        res.Guid = newGuid.ToString(); //on remplie le nouvel objet
        _statDictionaryByGuid.Add(newGuid, res); //on crï¿½e une association guid <=> objet
        _guidDictionaryByStat.Add(res, newGuid); //on crï¿½e une association objet <=> guid

        return res;
    }

    public void DestroyStat(IStat stat)
    {
        // The Guid is recovered from the reverse map and parsed back to find the forward entry; an
        // unregistered stat is ignored.
        if (_statDictionaryByGuid.ContainsValue(stat))
        {
            string guid = GetStatGUID(stat);
            _guidDictionaryByStat.Remove(stat);
            Guid id = new Guid(guid);
            _statDictionaryByGuid.Remove(id);
        }
    }

    /// <summary>
    /// A malformed string throws as in GetStatFromGUID; a valid but unknown Guid does nothing.
    /// </summary>
    public void DestroyStat(string guid)
    {
        Guid key = new Guid(guid);
        if (_statDictionaryByGuid.ContainsKey(key))
        {
            IStat stat = GetStatFromGUID(guid);
            _statDictionaryByGuid.Remove(key);
            _guidDictionaryByStat.Remove(stat);
        }
    }

    private Guid CreateNewGuid()
    {
        Guid result = Guid.NewGuid();
        while (_statDictionaryByGuid.ContainsKey(result)) //on rï¿½gï¿½nï¿½re tant que le guid n'est pas bon
        {
            result = Guid.NewGuid();
        }
        return result;
    }

    /// <summary>
    /// Resources.Load takes a path under a Resources folder without extension, hence
    /// GetSaveFileName2. A missing or non-text asset leaves file null, so file.text throws a
    /// NullReferenceException that the catch logs, leaving both dictionaries empty.
    /// </summary>
    public void Deserialize() //charge un fichier "statDatabase.xml"
    {
        try
        {
            string saveFileName = GetSaveFileName2();

            Debug.Log("try to load " + saveFileName + " (Resources.Load) ");
            UnityEngine.Object nodesFileToLoad = Resources.Load(saveFileName);

            Debug.Log("Correctly load " + saveFileName + ". Convert It as TextAsset.");

            TextAsset file = nodesFileToLoad as TextAsset;

            Debug.Log("Converted In TextAsset. Construct a Xml Doc with it.");
            XMLParser xml = new XMLParser(file.text);
            XMLElement pElement = xml.Parse();

            Debug.Log("Xml loaded. Now read it and create the stats.");
            StatList list = new StatList(pElement);

            List<IStat> statList = list.List;

            Debug.Log("Deserialize:: has loaded " + statList.Count + " stats");

            FillMapWithList(statList);

        }
        catch (NullReferenceException e)
        {
            Debug.Log(e.Message + "\n");
        }
    }

    /// <summary>
    /// Each stat's own Guid string becomes the key; a repeated or malformed Guid throws an
    /// ArgumentException or FormatException, which the NullReferenceException handler in
    /// Deserialize does not catch.
    /// </summary>
    void FillMapWithList(List<IStat> listToConvert)
    {
        foreach (IStat stat in listToConvert)
        {
            Guid guid = new Guid(stat.Guid);
            _statDictionaryByGuid.Add(guid, stat);
            _guidDictionaryByStat.Add(stat, guid);
        }
    }

    string GetSaveFileName() //Obsolï¿½te; dans les anciennes versions, c'ï¿½tait du binaire
    {
        return LootSystemPath.PathBase + "/StatDatabase.db";
    }

    string GetSaveFileName2()
    {
        return LootSystemPath.PathBase + "/StatDatabase";
    }
}
