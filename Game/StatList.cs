/*
 * Builds a list of IStat objects from an XML element. The constructor walks the element's children
 * and picks a loader by comparing each child's value string against fourteen fixed type names.
 * Each private loader reads attributes from that child and returns a stat with its Guid set, or
 * null when a required attribute is absent. Loaders share no state and only hand results back to
 * the constructor, which keeps the non-null ones in List and logs the rest. Fixed, random-range,
 * random-bool and random-in-list kinds are covered for ints, floats, bools and four card enums.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Valbezo.Utils;
using UnityEngine;

public class StatList
{
    /// <summary>
    /// Holds the loaded stats in the order the children are enumerated, without unknown or failed
    /// entries; it is public and assignable, so callers may replace or edit it directly.
    /// </summary>
    public List<IStat> List;

    /// <summary>
    /// Wraps an existing list without copying it: List and the caller's variable refer to the same
    /// List object, so additions made through either are seen by both. A null argument is stored as
    /// is.
    /// </summary>
    public StatList(List<IStat> list)
    {
        List = list;
    }

    /// <summary>
    /// A parse exception thrown inside a loader, for example Int32.Parse on Value="abc", is not
    /// caught here and aborts the whole load, so no StatList is produced.
    /// </summary>
    public StatList(XMLElement document)
    {
        List = new List<IStat>();

        foreach (var o in document.Children)
        {
            IStat stat = null;

            // Names are compared with string.Equals, which is ordinal and case-sensitive, so
            // "fixedstatint" falls through to the unknown branch.
            if (o.value.Equals("FixedStatInt"))
            {
                stat = LoadFixedStatInt(o);
            }
            else if (o.value.Equals("FixedStatFloat"))
            {
                stat = LoadFixedStatFloat(o);
            }
            else if (o.value.Equals("FixedStatBool"))
            {
                stat = LoadFixedStatBool(o);
            }
            else if (o.value.Equals("RandomStatInt"))
            {
                stat = LoadRandomStatInt(o);
            }
            else if (o.value.Equals("RandomStatFloat"))
            {
                stat = LoadRandomStatFloat(o);
            }
            else if (o.value.Equals("RandomStatBool"))
            {
                stat = LoadRandomStatBool(o);
            }
            else if (o.value.Equals("FixedStatRarity"))
            {
                stat = LoadFixedStatRarity(o);
            }
            else if (o.value.Equals("FixedStatPowerProjType"))
            {
                stat = LoadFixedStatPowerProjType(o);
            }
            else if (o.value.Equals("FixedStatPowerEffectType"))
            {
                stat = LoadFixedStatPowerEffectType(o);
            }
            else if (o.value.Equals("FixedStatPassiveEffect"))
            {
                stat = LoadFixedStatPassiveEffect(o);
            }
            else if (o.value.Equals("RandInListStatRarity"))
            {
                stat = LoadRandInListStatRarity(o);
            }
            else if (o.value.Equals("RandInListStatPowerProjType"))
            {
                stat = LoadRandInListStatPowerProjType(o);
            }
            else if (o.value.Equals("RandInListStatPowerEffectType"))
            {
                stat = LoadRandInListStatPowerEffectType(o);
            }
            else if (o.value.Equals("RandInListStatPassiveEffect"))
            {
                stat = LoadRandInListStatPassiveEffect(o);
            }
            else
            {
                // Unknown kinds are only logged at info level, and continue skips the null check
                // below, so they produce neither an error log nor an entry.
                Debug.Log("StatList Loading: Unknown type " + o.value);
                continue;
            }

            // A loader returns null only when a required attribute is missing; such entries are
            // dropped with an error log, so List.Count can be lower than the number of children.
            if (stat == null)
                Debug.LogError("StatDatabase : A stat are not be red correctly.");
            else
                List.Add(stat);
        }

        // Counts only the stats actually added, since List starts empty above.
        Debug.Log("Has Loaded " + List.Count + " stats");
    }

    /// <summary>
    /// Reads Guid and Value from the attributes; if an attribute name appears twice the later one
    /// wins, and other names are ignored. Int32.Parse throws on a non-integer or out-of-range Value
    /// such as "1.5" or "3000000000".
    /// </summary>
    private IStat LoadFixedStatInt(IXMLNode entry)
    {
        string guid = null;
        int? value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Value"))
                value = Int32.Parse(att.value);
        }

        // The nullable locals separate "absent" from a parsed zero, so Value="0" is accepted while
        // a missing Value is rejected.
        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        // The ?? 0 never applies because value was checked non-null above; it only unwraps the
        // nullable.
        var stat = new FixedStat<Int32>(value ?? 0);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Same flow as the int loader, but Value is parsed with the invariant culture, so "2.5" reads
    /// as 2.5 whatever the machine locale; NumberStyles.Any also accepts forms such as "1e3" (1000)
    /// or "1,000".
    /// </summary>
    private IStat LoadFixedStatFloat(IXMLNode entry)
    {
        string guid = null;
        float? value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Value"))
                value = float.Parse(att.value, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var stat = new FixedStat<float>(value ?? 0f);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// bool.Parse accepts "True" or "False" in any letter case, with surrounding white space
    /// allowed; "1" or "yes" throw FormatException.
    /// </summary>
    private IStat LoadFixedStatBool(IXMLNode entry)
    {
        string guid = null;
        bool? value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Value"))
                value = bool.Parse(att.value);
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var stat = new FixedStat<bool>(value ?? false);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Requires Guid, Min and Max. The bounds go to RandomStatInt exactly as read, with no ordering
    /// check here, so Min=5 and Max=2 are handed over as given.
    /// </summary>
    private IStat LoadRandomStatInt(IXMLNode entry)
    {
        string guid = null;
        int? min = null, max = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Min"))
                min = Int32.Parse(att.value);
            else if (att.name.Equals("Max"))
                max = Int32.Parse(att.value);
        }

        if (guid == null || min == null || max == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + min + " / " + max);
            return null;
        }

        var stat = new RandomStatInt(min ?? 0, max ?? 0);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Float version of the range loader, parsing Min and Max with the same invariant-culture rules
    /// as the fixed float loader.
    /// </summary>
    private IStat LoadRandomStatFloat(IXMLNode entry)
    {
        string guid = null;
        float? min = null, max = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Min"))
                min = float.Parse(att.value, NumberStyles.Any, CultureInfo.InvariantCulture);
            else if (att.name.Equals("Max"))
                max = float.Parse(att.value, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        if (guid == null || min == null || max == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + min + " / " + max);
            return null;
        }

        var stat = new RandomStatFloat(min ?? 0f, max ?? 0f);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Only Guid is read; any Value, Min or Max attribute on this entry is ignored.
    /// </summary>
    private IStat LoadRandomStatBool(IXMLNode entry)
    {
        string guid = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
        }

        if (guid == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid);
            return null;
        }

        var stat = new RandomStatBool();
        stat.Guid = guid;

        return stat;
    }


    /// <summary>
    /// Parses Value as an int and casts it to PowerCard.ERarity. The cast does not check that the
    /// number is a defined member, so Value="99" yields an ERarity with no name instead of failing.
    /// </summary>
    private IStat LoadFixedStatRarity(IXMLNode entry)
    {
        string guid = null;
        int? value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Value"))
                value = Int32.Parse(att.value);
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var rarity = (PowerCard.ERarity) (value ?? 0);

        var stat = new FixedStat<PowerCard.ERarity>(rarity);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Same pattern as the rarity loader, with the int cast to PowerCard.EProjectileType without a
    /// range check.
    /// </summary>
    private IStat LoadFixedStatPowerProjType(IXMLNode entry)
    {
        string guid = null;
        int? value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Value"))
                value = Int32.Parse(att.value);
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var type = (PowerCard.EProjectileType)(value ?? 0);

        var stat = new FixedStat<PowerCard.EProjectileType>(type);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Same pattern as the rarity loader, with the int cast to PowerCard.EEffectType.
    /// </summary>
    private IStat LoadFixedStatPowerEffectType(IXMLNode entry)
    {
        string guid = null;
        int? value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Value"))
                value = Int32.Parse(att.value);
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var type = (PowerCard.EEffectType)(value ?? 0);

        var stat = new FixedStat<PowerCard.EEffectType>(type);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Same pattern as the rarity loader, with the int cast to PassiveCard.EPassiveEffect.
    /// </summary>
    private IStat LoadFixedStatPassiveEffect(IXMLNode entry)
    {
        string guid = null;
        int? value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            else if (att.name.Equals("Value"))
                value = Int32.Parse(att.value);
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var effect = (PassiveCard.EPassiveEffect)(value ?? 0);

        var stat = new FixedStat<PassiveCard.EPassiveEffect>(effect);
        stat.Guid = guid;

        return stat;
    }

    /// <summary>
    /// Value holds pipe-separated integers, each cast to PowerCard.ERarity and kept in order;
    /// duplicates stay, so "1|1|2" gives three entries.
    /// </summary>
    private IStat LoadRandInListStatRarity(IXMLNode entry)
    {
        string guid = null;
        string value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            if (att.name.Equals("Value"))
                value = att.value;
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        // Pieces that fail int.TryParse are skipped without a log: "0|x||2" splits into "0", "x",
        // "", "2" and yields [0, 2]. A piece such as " 3" still parses, because int.TryParse
        // allows leading and trailing white space.
        var values = value.Split('|');
        var list = new List<PowerCard.ERarity>();

        for (int i = 0; i < values.Length; i++)
        {
            var s = values[i];
            int v;
            if (s != null && int.TryParse(s, out v))
            {
                var rarity = (PowerCard.ERarity)v;
                list.Add(rarity);
            }
        }

        // Unlike a missing attribute, an empty result list still produces a stat, so Value="" or
        // "a|b" returns a RandInListStat with no items.
        return new RandInListStat<PowerCard.ERarity>(list) { Guid = guid };
    }

    /// <summary>
    /// Same parsing as the rarity list loader, with each piece cast to PowerCard.EProjectileType.
    /// </summary>
    private IStat LoadRandInListStatPowerProjType(IXMLNode entry)
    {
        string guid = null;
        string value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            if (att.name.Equals("Value"))
                value = att.value;
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var values = value.Split('|');
        var list = new List<PowerCard.EProjectileType>();

        for (int i = 0; i < values.Length; i++)
        {
            var s = values[i];
            int v;
            if (s != null && int.TryParse(s, out v))
            {
                var type = (PowerCard.EProjectileType)v;
                list.Add(type);
            }
        }

        return new RandInListStat<PowerCard.EProjectileType>(list) { Guid = guid };
    }

    /// <summary>
    /// Same parsing as the rarity list loader, with each piece cast to PowerCard.EEffectType.
    /// </summary>
    private IStat LoadRandInListStatPowerEffectType(IXMLNode entry)
    {
        string guid = null;
        string value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            if (att.name.Equals("Value"))
                value = att.value;
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var values = value.Split('|');
        var list = new List<PowerCard.EEffectType>();

        for (int i = 0; i < values.Length; i++)
        {
            var s = values[i];
            int v;
            if (s != null && int.TryParse(s, out v))
            {
                var type = (PowerCard.EEffectType)v;
                list.Add(type);
            }
        }

        return new RandInListStat<PowerCard.EEffectType>(list) { Guid = guid };
    }

    /// <summary>
    /// Same parsing as the rarity list loader, with each piece cast to PassiveCard.EPassiveEffect.
    /// </summary>
    private IStat LoadRandInListStatPassiveEffect(IXMLNode entry)
    {
        string guid = null;
        string value = null;

        foreach (var att in entry.Attributes)
        {
            if (att.name.Equals("Guid"))
                guid = att.value;
            if (att.name.Equals("Value"))
                value = att.value;
        }

        if (guid == null || value == null)
        {
            Debug.LogError("LoadFixedStatInt: attribute missing. " + guid + " / " + value);
            return null;
        }

        var values = value.Split('|');
        var list = new List<PassiveCard.EPassiveEffect>();

        for (int i = 0; i < values.Length; i++)
        {
            var s = values[i];
            int v;
            if (s != null && int.TryParse(s, out v))
            {
                var effect = (PassiveCard.EPassiveEffect)v;
                list.Add(effect);
            }
        }

        return new RandInListStat<PassiveCard.EPassiveEffect>(list) { Guid = guid };
    }
}
