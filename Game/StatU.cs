/*
 * Defines the stat kinds that yield a value of type T, from a single stored value to draws from a
 * list, a min-max range or a coin flip. Each kind reports its content type and can turn itself
 * into a FixedStat through GetFixedStat, which rolls once for random kinds and returns itself for
 * FixedStat. IsFixed is true only for FixedStat, which StatItemGen.IsSpecific relies on. Random
 * draws go through UnityEngine.Random, so results follow its global state.
 */
using System;
using System.Collections.Generic;
using Valbezo.Utils;
using UnityEngine;

//Pair min-max
[Serializable]
public class RandPair<T>
{
    [SerializeField]
    private T _min;
    [SerializeField]
    private T _max;

    public RandPair(T min, T max)
    {
        Min = min;
        Max = max;
    }

    /// <summary>
    /// Copies Min and Max; when T is a reference type both pairs share the same objects.
    /// </summary>
    public RandPair(RandPair<T> copy)
    {
        Min = copy.Min;
        Max = copy.Max;
    }

    public T Min
    {
        get { return _min; }
        set { _min = value; }
    }

    public T Max
    {
        get { return _max; }
        set { _max = value; }
    }
}

//Fixed (no random)
[Serializable]
public class FixedStat<T> : IStat, ISingleStat<T>, IStat<T, FixedStat<T>>
{
    public FixedStat() { }
    public FixedStat(T value)
    {
        Value = value;
    }

    public T Value { get; set; }

    public string Guid { get; set; }

    public T GetValue()
    {
        return Value;
    }
    public Type GetContentType()
    {
        return typeof(T);
    }
    /// <summary>
    /// Returns this same instance, so changing the result changes this stat.
    /// </summary>
    public FixedStat<T> GetFixedStat()
    {
        return this;
    }
    public bool IsFixed()
    {
        return true;
    }

    public override string ToString()
    {
        return "Valeur : " + Value + "\n\n";
    }
}
//rand_in_list
[Serializable]
public class RandInListStat<T> : IStat, ISingleStat<T>, IStat<T, FixedStat<T>>
{
    /// <summary>
    /// Starts from StatUtils.GetEnumContent&lt;T&gt;(); the other constructor keeps the caller's
    /// list itself, so AddStat also grows that list.
    /// </summary>
    public RandInListStat()
    {
        RandomParamList = StatUtils.GetEnumContent<T>();
    }
    public RandInListStat(List<T> randomParamList)
    {
        RandomParamList = randomParamList;
    }

    public string Guid { get; set; }

    public List<T> RandomParamList { get; set; }

    public void AddStat(T stat)
    {
        RandomParamList.Add(stat);
    }

    public T GetValue()
    {
        // The int overload of Random.Range excludes its upper bound, giving an index from 0 to
        // Count - 1; an empty list makes the indexing throw.
        int idx = UnityEngine.Random.Range(0, RandomParamList.Count);
        T result = RandomParamList[idx];
        return result;
    }
    public Type GetContentType()
    {
        return typeof(T);
    }
    /// <summary>
    /// Rolls once and wraps the result; the new FixedStat has no Guid set.
    /// </summary>
    public FixedStat<T> GetFixedStat()
    {
        T value = GetValue();
        return new FixedStat<T>(value);
    }
    public bool IsFixed()
    {
        return false;
    }

    public override string ToString()
    {
        string result = string.Empty;
        foreach(T t in RandomParamList)
        {
            result += t.ToString() + "\n";
        }
        return result;
    }
}

//Random
[Serializable]
public abstract class RandomStat<T> : IStat, ISingleStat<T>, IStat<T, FixedStat<T>>
{
    /// <summary>
    /// Both bounds start at default(T), e.g. 0 to 0 for numbers, until Min and Max are assigned.
    /// </summary>
    public RandomStat()
    {
        T min;
        T max;
        min = default(T);
        max = default(T);

        RandomParam = new RandPair<T>(min, max);
    }

    public RandomStat(T min, T max)
    {
        RandomParam = new RandPair<T>(min, max);
    }

    /// <summary>
    /// Keeps the given pair itself, so setting Min or Max here also changes it for the caller.
    /// </summary>
    public RandomStat(RandPair<T> randomParam)
    {
        RandomParam = randomParam;
    }

    public string Guid { get; set; }

    public T Min
    {
        get { return RandomParam.Min; }
        set { RandomParam.Min = value; }
    }

    public T Max
    {
        get { return RandomParam.Max; }
        set { RandomParam.Max = value; }
    }

    public RandPair<T> RandomParam { get; set; }

    public abstract T GetValue();

    public Type GetContentType()
    {
        return typeof(T);
    }
    public FixedStat<T> GetFixedStat()
    {
        T value = GetValue();
        return new FixedStat<T>(value);
    }
    public bool IsFixed()
    {
        return false;
    }

    public override string ToString()
    {
        return "Min : " + Min + "\tMax : " + Max;
    }
}

[Serializable]
public class RandomStatFloat : RandomStat<float>
{
    public RandomStatFloat() : base() { }
    public RandomStatFloat(float min, float max) : base(min, max) { }
    public RandomStatFloat(RandPair<float> randomParam) : base(randomParam) { }

    /// <summary>
    /// The float overload of Random.Range can return either bound.
    /// </summary>
    public override float GetValue()
    {
        return UnityEngine.Random.Range(Min, Max);
    }
}
[Serializable]
public class RandomStatInt : RandomStat<int>
{
    public RandomStatInt() : base() { }
    public RandomStatInt(int min, int max) : base(min, max) { }
    public RandomStatInt(RandPair<int> randomParam) : base(randomParam) { }

    /// <summary>
    /// Max + 1 makes Max reachable, since the int overload excludes its upper bound: Min 1, Max 6
    /// calls Range(1, 7) and returns 1 to 6.
    /// </summary>
    public override int GetValue()
    {
        return UnityEngine.Random.Range(Min, Max + 1);
    }
}
[Serializable]
public class RandomStatBool : ISingleStat<bool>, IStat<bool, FixedStat<bool>>, IStat
{
    public RandomStatBool() { }

    public string Guid { get; set; }

    /// <summary>
    /// Range(0, 2) returns 0 or 1, so true and false each come up about half the time.
    /// </summary>
    public bool GetValue()
    {
        return (UnityEngine.Random.Range(0, 2) == 0);
    }
    public Type GetContentType()
    {
        return typeof(bool);
    }
    public FixedStat<bool> GetFixedStat()
    {
        bool value = GetValue();
        return new FixedStat<bool>(value);
    }
    public bool IsFixed()
    {
        return false;
    }
}
