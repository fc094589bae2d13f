/// <summary>
/// Names the edge a screen transition enters from; None means none, Fade fades instead.
/// </summary>
public enum ETransitionType
{
	None = 0,
	FromTop,
	FromBottom,
	FromRight,
	FromLeft,
	Fade
}
