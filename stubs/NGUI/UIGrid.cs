// Stand-in for NGUI's UIGrid: lines its active children up in one row, one cell width apart.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	/// <summary>
	/// Size of one cell: the step from a child to the next along the row, and the row's height.
	/// </summary>
	public float cellWidth = 100f;
	public float cellHeight = 100f;
	/// <summary>
	/// Set to have the grid placed again on its next frame.
	/// </summary>
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Places the active children in hierarchy order: the first at the grid's origin, each next one cellWidth further right,
	/// all on the same line; each keeps its own z.
	/// </summary>
	public void Reposition()
	{
		float left = 0f;
		foreach (Transform child in NGUITools.LayoutChildren(transform))
		{
			child.localPosition = new Vector3(left, 0f, child.localPosition.z);
			left += cellWidth;
		}
	}
}
