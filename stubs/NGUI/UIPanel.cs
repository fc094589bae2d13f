// Stand-in for NGUI's UIPanel: the container that groups widgets, with an alpha and a clip rectangle (nothing is drawn here).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Clip rectangle in the panel's local space: x, y = centre, z, w = width, height.
	Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);
	float mAlpha = 1f;
	Transform m_OwnTransform;
	List<UIWidget> mWidgets = new List<UIWidget>();

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = (value < 0f) ? 0f : (value > 1f ? 1f : value); }
	}

	public Transform cachedTransform
	{
		get
		{
			if (m_OwnTransform == null) m_OwnTransform = transform;
			return m_OwnTransform;
		}
	}

	/// <summary>
	/// Makes the widget one of this panel's widgets (taking it from the panel that held it before).
	/// </summary>
	public void AddWidget(UIWidget w)
	{
		if (w == null) return;
		if (w.m_HoldingPanel != null && w.m_HoldingPanel != this) w.m_HoldingPanel.RemoveWidget(w);
		if (!mWidgets.Contains(w)) mWidgets.Add(w);
		w.m_HoldingPanel = this;
	}

	internal void RemoveWidget(UIWidget w)
	{
		mWidgets.Remove(w);
		if (w.m_HoldingPanel == this) w.m_HoldingPanel = null;
	}
}
