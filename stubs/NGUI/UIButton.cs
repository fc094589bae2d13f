// Stand-in for NGUI 2.x's UIButton: tints its target widget on hover/press/disable; isEnabled switches its collider.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>
	/// Object whose widget is tinted; this object when not set.
	/// </summary>
	public GameObject tweenTarget;

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	bool mInitDone = false;
	Color mDefaultColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Colour of the target widget when the button is idle (taken from the widget the first time it is needed).
	/// </summary>
	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
		}
	}

	/// <summary>
	/// Whether the button can be clicked: its collider is enabled. Setting it switches the collider and the colour.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			UpdateColor(value, false);
		}
	}

	/// <summary>
	/// Sets the target widget to the default colour, or to the disabled colour when shouldBeEnabled is false.
	/// There is no fade here, so immediate or not the colour is set at once.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		SetTargetColor(shouldBeEnabled ? mDefaultColor : disabledColor);
	}

	public virtual void OnHover(bool isOver)
	{
		if (!enabled || !isEnabled) return;
		Init();
		SetTargetColor(isOver ? hover : mDefaultColor);
	}

	public virtual void OnPress(bool isPressed)
	{
		if (!enabled || !isEnabled) return;
		Init();
		if (isPressed) SetTargetColor(pressed);
		else SetTargetColor(UICamera.hoveredObject == gameObject ? hover : mDefaultColor);
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) mDefaultColor = widget.color;
	}

	void SetTargetColor(Color c)
	{
		GameObject target = (tweenTarget != null) ? tweenTarget : gameObject;
		UIWidget widget = target.GetComponent<UIWidget>();
		if (widget != null) widget.color = c;
	}
}
