/// <summary>
/// Exposes a single value of type T through GetValue.
/// </summary>
public interface ISingleStat<T>
{
	T GetValue();
}
