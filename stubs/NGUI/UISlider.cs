// Stand-in for NGUI 2.x's UISlider: a value from 0 to 1, optionally in steps; tells its event receiver when it changes.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	/// <summary>
	/// Object told of a change with SendMessage(functionName, value).
	/// </summary>
	public GameObject eventReceiver;
	public string functionName;

	/// <summary>
	/// Number of positions the value snaps to (0 or 1: no snapping).
	/// </summary>
	public int numberOfSteps = 0;

	float _rawValue = 1f;

	/// <summary>
	/// The value, clamped to 0..1 and snapped to numberOfSteps; setting it to a new value notifies the event receiver.
	/// </summary>
	public float sliderValue
	{
		get { return Snap(_rawValue); }
		set
		{
			float before = sliderValue;
			_rawValue = (value < 0f) ? 0f : (value > 1f ? 1f : value);
			float after = sliderValue;
			if (after != before && eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
		}
	}

	float Snap(float value)
	{
		if (numberOfSteps > 1)
		{
			float steps = numberOfSteps - 1;
			return (float)System.Math.Round(value * steps) / steps;
		}
		return value;
	}
}
