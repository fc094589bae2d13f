/// <summary>
/// Typed stat that returns its value of type T and a fixed stat of type FixedT.
/// </summary>
public interface IStat<T, FixedT> : IStat where FixedT : IStat<T,FixedT>
{
	T GetValue();
	FixedT GetFixedStat();
}
