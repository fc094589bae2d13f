// Stand-in for NGUI's UIWidget: the base of every drawn UI element; holds colour, alpha, depth and pivot (nothing is drawn here).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	Color _color = new Color(1f, 1f, 1f, 1f);
	Pivot _pivot = Pivot.Center;
	int _depth = 0;
	Transform _ownTransform;

	// The panel this widget was added to (UIPanel.AddWidget, NGUITools.MarkParentAsChanged).
	internal UIPanel _holdingPanel;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public float alpha
	{
		get { return _color.a; }
		set { Color c = _color; c.a = value; _color = c; }
	}

	public int depth
	{
		get { return _depth; }
		set { _depth = value; }
	}

	public Pivot pivot
	{
		get { return _pivot; }
		set { _pivot = value; }
	}

	public Transform cachedTransform
	{
		get
		{
			if (_ownTransform == null) _ownTransform = transform;
			return _ownTransform;
		}
	}

	/// <summary>
	/// Snaps the widget to whole pixels: local position and scale are rounded to integers on x and y.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3((float)System.Math.Round(pos.x), (float)System.Math.Round(pos.y), pos.z);
		Vector3 scale = t.localScale;
		t.localScale = new Vector3((float)System.Math.Round(scale.x), (float)System.Math.Round(scale.y), scale.z);
	}

	// Offset of the widget's rectangle from its origin, in its own units (the rectangle is 1 x 1), given by the pivot.
	internal Vector2 PivotOffset()
	{
		float x = 0f;
		float y = 0f;
		switch (_pivot)
		{
			case Pivot.TopLeft: x = 0f; y = -1f; break;
			case Pivot.Top: x = -0.5f; y = -1f; break;
			case Pivot.TopRight: x = -1f; y = -1f; break;
			case Pivot.Left: x = 0f; y = -0.5f; break;
			case Pivot.Center: x = -0.5f; y = -0.5f; break;
			case Pivot.Right: x = -1f; y = -0.5f; break;
			case Pivot.BottomLeft: x = 0f; y = 0f; break;
			case Pivot.Bottom: x = -0.5f; y = 0f; break;
			case Pivot.BottomRight: x = -1f; y = 0f; break;
		}
		return new Vector2(x, y);
	}
}
