/// <summary>
/// Names the edge a screen transition enters from; None means none.
/// </summary>
public enum ETransitionType
{
	None = 0,
	FromTop,
	FromBottom,
	FromRight,
	FromLeft
}
