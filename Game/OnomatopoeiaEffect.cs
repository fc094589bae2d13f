/*
 * Plays a pooled pop-in effect on its object. Play starts a scaling phase that follows the hut's
 * scale curve over _scaleDuration, then snaps to full scale and idles. Once the timer reaches
 * _idleDuration, the callback runs and the object auto-disposes. Stop ends a running effect early
 * the same way.
 */
using ValbezoAudio;
using Valbezo.Sound;
using UnityEngine;
using System;
using Valbezo.Extensions;

public class OnomatopoeiaEffect : MonoBehaviour
{
	private class OnomatopoeiaAnim
	{
		public enum OnomatopoeiaState
		{
			Scaling,
			Idle,
		}

		public OnomatopoeiaAnim()
		{
			State = OnomatopoeiaState.Scaling;
			Timer = 0;
		}
		
		public OnomatopoeiaState State
		{
			get;
			set;
		}

		public float Timer
		{
			get;
			set;
		}

	}

	private Action<GameObject> _callback = null;


	[SerializeField]
	private float _scaleDuration = 0.3f;
		
	[SerializeField]
	private float _idleDuration = 0.6f;

	private AnimationCurve _onomatopoeiaScaleCurve = new AnimationCurve();

	private bool _isPlaying = false;

	private OnomatopoeiaAnim _anim = null;


	public void Play (Action<GameObject> callback)
	{
		_callback = callback;
		_isPlaying = true;

		_anim = new OnomatopoeiaAnim();
	}

	public void Stop()
	{
		if(_isPlaying)
		{
			EndAnim();
		}
	}
	
	private void Start()
	{
		_onomatopoeiaScaleCurve = CavemenSingleton.Hut.OnomatopoeiaScaleCurve;
	}
	
	private void Update ()
	{
		if (_isPlaying)
		{
			bool res = UpdateOnomatopoeia(_anim);
			if (res)
				EndAnim();
		}
	}

	private bool UpdateOnomatopoeia(OnomatopoeiaAnim effect)
	{
		effect.Timer += Time.deltaTime;

		switch (effect.State)
		{
		case OnomatopoeiaAnim.OnomatopoeiaState.Scaling:
			{
				float evaluateTime = effect.Timer / _scaleDuration;
				// On the frame that passes the curve's end, the scale is set to exactly one and
				// the state switches to idle, so the final size does not depend on the curve's
				// last key.
				bool evaluate = evaluateTime > 1;
				evaluateTime = Mathf.Clamp01(evaluateTime);

				float scaleValueAtTime = _onomatopoeiaScaleCurve.Evaluate(evaluateTime);
				Vector3 scale = new Vector3(scaleValueAtTime, scaleValueAtTime, 1);
				if (evaluate)
				{
					scale = Vector3.one;
					effect.State = OnomatopoeiaAnim.OnomatopoeiaState.Idle;
				}
				
				this.transform.localScale = scale;
				break;
			}
		default: 
			// The timer is never reset between phases, so idle ends at _idleDuration of total
			// time. With the defaults 0.3 and 0.6, idle lasts about 0.3 s.
			return (effect.Timer >= _idleDuration);
		}
		
		return false;
	}

	private void EndAnim()
	{
		_isPlaying = false;
		// The callback runs before the object is handed back to its pool.
		if (_callback != null)
			_callback(this.gameObject);

		this.GetComponent<AutoDisposablePooledObject>().AutoDispose();
	}
}
