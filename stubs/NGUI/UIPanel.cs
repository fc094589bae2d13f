// Stand-in for NGUI's UIPanel: the container that groups widgets, with an alpha and a clip rectangle (nothing is drawn here).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Clip rectangle in the panel's local space: x, y = centre, z, w = width, height.
	Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);
	float mAlpha = 1f;
	Transform mTrans;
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
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	/// <summary>
	/// Makes the widget one of this panel's widgets (taking it from the panel that held it before).
	/// </summary>
	public void AddWidget(UIWidget w)
	{
		if (w == null) return;
		if (w.mPanel != null && w.mPanel != this) w.mPanel.RemoveWidget(w);
		if (!mWidgets.Contains(w)) mWidgets.Add(w);
		w.mPanel = this;
	}

	internal void RemoveWidget(UIWidget w)
	{
		mWidgets.Remove(w);
		if (w.mPanel == this) w.mPanel = null;
	}
}
