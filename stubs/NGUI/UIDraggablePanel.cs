// Stand-in for NGUI 2.x's UIDraggablePanel: a clipped panel whose content scrolls; keeps the content within the clip area.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	// Pull of the spring that moves the content back when it is not placed at once.
	const float SpringStrength = 15f;

	UIPanel _clipPanel;

	/// <summary>
	/// The panel on this object.
	/// </summary>
	public UIPanel panel
	{
		get
		{
			if (_clipPanel == null) _clipPanel = GetComponent<UIPanel>();
			return _clipPanel;
		}
	}

	/// <summary>
	/// Bounds of the widgets under this panel, in the panel's local space.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			Vector3 min, max;
			if (!NGUITools.WidgetBounds(transform, transform, out min, out max))
				return new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
			return new Bounds(
				new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, (min.z + max.z) * 0.5f),
				new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
		}
	}

	/// <summary>
	/// Moves the content so that it stays within the panel's clip area: content smaller than the area is kept inside it,
	/// larger content leaves no empty space at an edge. Instantly, or with a spring. Returns whether it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Vector4 clip = p.clipRange;
		if (clip.z <= 0f || clip.w <= 0f) return false;

		Vector3 min, max;
		if (!NGUITools.WidgetBounds(transform, transform, out min, out max)) return false;

		float dx = ConstrainOffset(min.x, max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f);
		float dy = ConstrainOffset(min.y, max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f);
		if (dx * dx + dy * dy < 1e-6f) return false;

		// The panel moves by the offset (in its parent's units); its clip area moves back by the same amount.
		Transform t = transform;
		Vector3 scale = t.localScale;
		Vector3 target = new Vector3(t.localPosition.x + dx * scale.x, t.localPosition.y + dy * scale.y, t.localPosition.z);
		if (instant)
		{
			t.localPosition = target;
			p.clipRange = new Vector4(clip.x - dx, clip.y - dy, clip.z, clip.w);
		}
		else
		{
			SpringPanel.Begin(gameObject, target, SpringStrength);
		}
		return true;
	}

	// How far content spanning [min, max] must move along one axis to fit the area [areaMin, areaMax].
	static float ConstrainOffset(float min, float max, float areaMin, float areaMax)
	{
		if (max - min <= areaMax - areaMin)
		{
			if (min < areaMin) return areaMin - min;
			if (max > areaMax) return areaMax - max;
		}
		else
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
		}
		return 0f;
	}
}
