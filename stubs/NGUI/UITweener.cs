// Stand-in for NGUI 2.x's UITweener: base of the tweens; advances each frame from 0 to 1 (after a delay) and reports the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	/// <summary>
	/// Seconds waited before the tween moves, counted from its first frame or from Reset.
	/// </summary>
	public float delay = 0f;
	/// <summary>
	/// Seconds from one end to the other.
	/// </summary>
	public float duration = 1f;
	/// <summary>
	/// Called when the tween reaches its end.
	/// </summary>
	public OnFinished onFinished;
	/// <summary>
	/// Object sent SendMessage(callWhenFinished, this tween) when the tween reaches its end.
	/// </summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	float _factor = 0f;
	bool _forward = true;
	bool _started = false;
	float _delayLeft = 0f;
	int _plays = 0;

	void Update()
	{
		float delta = Time.deltaTime;

		if (!_started)
		{
			_started = true;
			_delayLeft = delay;
		}
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			if (_delayLeft > 0f) return;
			delta = -_delayLeft;
			_delayLeft = 0f;
		}

		if (duration > 0f) _factor += (_forward ? delta : -delta) / duration;
		else _factor = _forward ? 1f : 0f;

		if ((_forward && _factor >= 1f) || (!_forward && _factor <= 0f))
		{
			_factor = _forward ? 1f : 0f;
			Sample(_factor, true);

			// A receiver may play or reset the tween again; then it stays enabled.
			int plays = _plays;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			if (plays == _plays) enabled = false;
		}
		else
		{
			Sample(_factor, false);
		}
	}

	/// <summary>
	/// Plays the tween towards its end (forward) or back towards its start, from where it stands.
	/// </summary>
	public void Play(bool forward)
	{
		_forward = forward;
		++_plays;
		enabled = true;
	}

	/// <summary>
	/// Puts the tween back at the beginning of its current direction (the start when forward, the end when backward)
	/// and applies that value; the delay is waited again.
	/// </summary>
	public void Reset()
	{
		_started = false;
		_factor = _forward ? 0f : 1f;
		++_plays;
		Sample(_factor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		OnUpdate(Curve(method, Clamp01(factor)), isFinished);
	}

	/// <summary>
	/// Applies the tweened value: factor 0 is "from", 1 is "to".
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	static float Clamp01(float v)
	{
		return (v < 0f) ? 0f : (v > 1f ? 1f : v);
	}

	static float Curve(Method m, float f)
	{
		const double halfPi = System.Math.PI * 0.5;
		switch (m)
		{
			case Method.EaseIn: return (float)(1.0 - System.Math.Cos(f * halfPi));
			case Method.EaseOut: return (float)System.Math.Sin(f * halfPi);
			case Method.EaseInOut: return (float)(0.5 - 0.5 * System.Math.Cos(f * System.Math.PI));
			default: return f;
		}
	}
}
