/*
 * Maps stats to categories and back. The Get*Type methods classify an existing stat by its IsFixed
 * result, and the CreateStatFromType* methods turn a chosen category into a new stat built through
 * the StatDatabase singleton's CreateStat. GetEnumContent lists every value of an enum type.
 */
using System;
using System.Collections.Generic;

public class StatUtils
{
    public enum NumberStatCategory
    {
        Fixed,
        Range
    }

    public enum BoolStatCategory
    {
        Fixed,
        Random
    }

    public enum EnumStatType
    {
        Fixed,
        Random_In_List
    }

    /// <summary>
    /// A null stat is classed as Fixed, the same as a stat whose IsFixed returns true; any other
    /// stat counts as Range.
    /// </summary>
    public static NumberStatCategory GetStatType(IStat stat)
    {
        if (stat == null) return NumberStatCategory.Fixed;

        if (stat.IsFixed())
            return NumberStatCategory.Fixed;
        return NumberStatCategory.Range;
    }

    /// <summary>
    /// Same rule as GetStatType: null or fixed gives Fixed, otherwise Random.
    /// </summary>
    public static BoolStatCategory GetBoolStatType(IStat stat)
    {
        if (stat == null) return BoolStatCategory.Fixed;

        if (stat.IsFixed())
            return BoolStatCategory.Fixed;
        return BoolStatCategory.Random;
    }

    /// <summary>
    /// Same rule again: null or fixed gives Fixed, otherwise Random_In_List.
    /// </summary>
    public static EnumStatType GetEnumStatType(IStat stat)
    {
        if (stat == null) return EnumStatType.Fixed;

        if (stat.IsFixed())
            return EnumStatType.Fixed;
        return EnumStatType.Random_In_List;
    }

    /// <summary>
    /// The default branch falls back to a fixed stat for values outside the enum, such as
    /// (NumberStatCategory)5.
    /// </summary>
    public static ISingleStat<Int32> CreateStatFromTypeInt(NumberStatCategory type)
    {
        switch (type)
        {
            case NumberStatCategory.Fixed:
                return StatDatabase.GetInstance().CreateStat<FixedStat<Int32>>();
            case NumberStatCategory.Range:
                return StatDatabase.GetInstance().CreateStat<RandomStatInt>();
            default:
                return StatDatabase.GetInstance().CreateStat<FixedStat<Int32>>();
        }
    }

    public static ISingleStat<float> CreateStatFromTypeFloat(NumberStatCategory type)
    {
        switch (type)
        {
            case NumberStatCategory.Fixed:
                return StatDatabase.GetInstance().CreateStat<FixedStat<float>>();
            case NumberStatCategory.Range:
                return StatDatabase.GetInstance().CreateStat<RandomStatFloat>();
            default:
                return StatDatabase.GetInstance().CreateStat<FixedStat<float>>();
        }
    }

    public static ISingleStat<bool> CreateStatFromTypeBool(BoolStatCategory type)
    {
        switch (type)
        {
            case BoolStatCategory.Fixed:
                return StatDatabase.GetInstance().CreateStat<FixedStat<bool>>();
            case BoolStatCategory.Random:
                return StatDatabase.GetInstance().CreateStat<RandomStatBool>();
            default:
                return StatDatabase.GetInstance().CreateStat<FixedStat<bool>>();
        }
    }

    /// <summary>
    /// T is unconstrained, so FixedStat&lt;T&gt; and RandInListStat&lt;T&gt; are requested for
    /// whatever T the caller passes.
    /// </summary>
    public static ISingleStat<T> CreateStatFromTypeEnum<T>(EnumStatType type)
    {
        switch (type)
        {
            case EnumStatType.Fixed:
                return StatDatabase.GetInstance().CreateStat<FixedStat<T>>();
            case EnumStatType.Random_In_List:
                return StatDatabase.GetInstance().CreateStat<RandInListStat<T>>();
            default:
                return StatDatabase.GetInstance().CreateStat<FixedStat<T>>();
        }
    }

    /// <summary>
    /// Enum.GetNames returns names ordered by underlying value, and each is parsed back into a
    /// value, so two names that share a value give that value twice. A T that is not an enum makes
    /// Enum.GetNames throw ArgumentException.
    /// </summary>
    public static List<T> GetEnumContent<T>()
    {
        var names = Enum.GetNames(typeof(T));
        List<T> list = new List<T>();
        for (int i = 0; i < names.Length; i++)
        {
            list.Add((T)Enum.Parse(typeof(T), names[i]));
        }
        return list;
    }
}
