// Stand-in for NGUI's TweenAlpha: tweens the alpha of the object's widget, or of its panel when it has no widget.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float value = from + (to - from) * factor;
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.alpha = value;
			return;
		}
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = value;
			return;
		}
		widget = GetComponentInChildren<UIWidget>();
		if (widget != null) widget.alpha = value;
	}
}
