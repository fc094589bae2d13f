/// <summary>
/// Six popup anchor points, bottom row first, each left to right.
/// </summary>
public enum GameCirclePopupLocation
{
	BOTTOM_LEFT = 0,
	BOTTOM_CENTER,
	BOTTOM_RIGHT,
	TOP_LEFT,
	TOP_CENTER,
	TOP_RIGHT
}
