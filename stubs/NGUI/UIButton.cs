// Stand-in for NGUI 2.x's UIButton: tints the widget on its own object on hover/press/disable; isEnabled switches its collider.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color hover = new Color(0.9f, 0.9f, 0.9f, 1f);
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color disabledColor = new Color(0.4f, 0.4f, 0.4f, 1f);

	bool _idleColorTaken = false;
	Color _idleColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Colour of the widget when the button is idle (taken from the widget the first time it is needed).
	/// </summary>
	public Color defaultColor
	{
		get
		{
			TakeIdleColor();
			return _idleColor;
		}
		set
		{
			TakeIdleColor();
			_idleColor = value;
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
	/// Sets the widget to the idle colour, or to the disabled colour when shouldBeEnabled is false.
	/// There is no fade here, so immediate or not the colour is set at once.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		TakeIdleColor();
		Tint(shouldBeEnabled ? _idleColor : disabledColor);
	}

	public virtual void OnHover(bool isOver)
	{
		if (!enabled || !isEnabled) return;
		TakeIdleColor();
		Tint(isOver ? hover : _idleColor);
	}

	public virtual void OnPress(bool isPressed)
	{
		if (!enabled || !isEnabled) return;
		TakeIdleColor();
		if (isPressed) Tint(pressed);
		else Tint(UICamera.hoveredObject == gameObject ? hover : _idleColor);
	}

	void TakeIdleColor()
	{
		if (_idleColorTaken) return;
		_idleColorTaken = true;
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) _idleColor = widget.color;
	}

	void Tint(Color c)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = c;
	}
}
