// Stand-in for NGUI's UITable: places its children in rows of a number of columns, each cell as large as its content.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	/// <summary>
	/// Children in a row before the next row starts; 0 puts them all in one row.
	/// </summary>
	public int columns = 0;
	/// <summary>
	/// Set to have the table placed again on its next frame.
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
	/// Places the active children from the top left, left to right then downwards. A column is as wide as its widest child,
	/// a row as tall as its tallest; sizes are the bounds of each child's widgets.
	/// </summary>
	public void Reposition()
	{
		List<Transform> children = NGUITools.LayoutChildren(transform);
		int count = children.Count;
		if (count == 0) return;

		int cols = (columns > 0) ? columns : count;
		int rows = (count + cols - 1) / cols;
		Vector3[] min = new Vector3[count];
		Vector3[] max = new Vector3[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];

		for (int i = 0; i < count; ++i)
		{
			Transform t = children[i];
			// Bounds of the child's widgets in the table's space, taken relative to the child's origin.
			Vector3 bmin, bmax;
			if (!NGUITools.WidgetBounds(t, transform, out bmin, out bmax))
			{
				bmin = t.localPosition;
				bmax = t.localPosition;
			}
			Vector3 pos = t.localPosition;
			min[i] = new Vector3(bmin.x - pos.x, bmin.y - pos.y, 0f);
			max[i] = new Vector3(bmax.x - pos.x, bmax.y - pos.y, 0f);

			int c = i % cols;
			int r = i / cols;
			float w = max[i].x - min[i].x;
			float h = max[i].y - min[i].y;
			if (w > colWidth[c]) colWidth[c] = w;
			if (h > rowHeight[r]) rowHeight[r] = h;
		}

		for (int i = 0; i < count; ++i)
		{
			int c = i % cols;
			int r = i / cols;
			float left = 0f;
			for (int k = 0; k < c; ++k) left += colWidth[k];
			float top = 0f;
			for (int k = 0; k < r; ++k) top += rowHeight[k];

			Transform t = children[i];
			t.localPosition = new Vector3(left - min[i].x, -top - max[i].y, t.localPosition.z);
		}
	}
}
