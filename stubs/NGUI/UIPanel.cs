// Stand-in for NGUI's UIPanel: the container that groups widgets, with an alpha and a clip rectangle (nothing is drawn here).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Clip rectangle in the panel's local space: x, y = centre, z, w = width, height.
	Vector4 _clipRange = new Vector4(0f, 0f, 0f, 0f);
	float _alpha = 1f;
	Transform _ownTransform;
	List<UIWidget> _widgets = new List<UIWidget>();

	public Vector4 clipRange
	{
		get { return _clipRange; }
		set { _clipRange = value; }
	}

	public float alpha
	{
		get { return _alpha; }
		set { _alpha = (value < 0f) ? 0f : (value > 1f ? 1f : value); }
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
	/// Makes the widget one of this panel's widgets (taking it from the panel that held it before).
	/// </summary>
	public void AddWidget(UIWidget w)
	{
		if (w == null) return;
		if (w._holdingPanel != null && w._holdingPanel != this) w._holdingPanel.RemoveWidget(w);
		if (!_widgets.Contains(w)) _widgets.Add(w);
		w._holdingPanel = this;
	}

	internal void RemoveWidget(UIWidget w)
	{
		_widgets.Remove(w);
		if (w._holdingPanel == this) w._holdingPanel = null;
	}
}
