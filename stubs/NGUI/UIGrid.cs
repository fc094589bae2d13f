// Stand-in for NGUI's UIGrid: places its children in cells of a fixed size, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>
	/// Cells in a row (Horizontal) or a column (Vertical) before the next one starts; 0 for no limit.
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// Place the children in the order of their names rather than their order in the hierarchy.
	/// </summary>
	public bool sorted = false;
	/// <summary>
	/// Leave inactive children out of the layout.
	/// </summary>
	public bool hideInactive = true;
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
	/// Places the children: cell (x, y) is at (x * cellWidth, -y * cellHeight); each keeps its own z.
	/// </summary>
	public void Reposition()
	{
		List<Transform> children = NGUITools.LayoutChildren(transform, sorted, hideInactive);
		int x = 0;
		int y = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			float z = t.localPosition.z;
			if (arrangement == Arrangement.Horizontal) t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			else t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, z);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
