/*
 * Produces per-frame camera offsets for shake effects. AmortizedRandomShake walks a fixed loop of
 * eight unit directions and scales the offset by a fade-in ramp, a power-curve decay and an
 * optional distance fade between two transforms. The caller passes each frame's delta to Update
 * and polls IsFinished; StopFx turns a looping shake into one that decays from the current moment.
 */
using UnityEngine;

public abstract class CameraFx
{
	protected static readonly float sqrt2By2 = Mathf.Sqrt(2f) * 0.5f;
	
	/// <summary>
	/// Unit directions on the XY plane at 45° steps, ordered so that consecutive entries jump
	/// across the circle rather than going round it.
	/// </summary>
	protected static readonly Vector3[] _randomShakeNormalizedPoints = new Vector3[] {
			new Vector3(1, 0),
			new Vector3(-sqrt2By2, sqrt2By2),
			new Vector3(0, -1) ,
			new Vector3(sqrt2By2, sqrt2By2),
			new Vector3(-1, 0),
			new Vector3(sqrt2By2, -sqrt2By2),
			new Vector3(0, 1) ,
			new Vector3(-sqrt2By2, -sqrt2By2)
		};
	
	public abstract bool IsFinished
	{
		get;
	}
	
	public abstract Vector3 Update (float dt);
}


public class AmortizedRandomShake : CameraFx
{
	float _inverseSquarredCameraFadeDistance;
	float _currentRatio;
	float _duration;
	Transform _camera;
	
	Transform _t;
	
	
	
	private bool _looping = false;
	private float _scale;
	private float _totalRatio;
	private float _startEndRatio;
	private float _timeRatioFactor;
	private float _amortizement;
	private float _inverseEndStartRatio;
	private float _inverseEndMinusEndStartRatio;
	
	
	public AmortizedRandomShake (float scale, float frequency, float duration, float amortizement, float startDuration)
	{
		Init (scale, frequency, duration, amortizement, startDuration, 0, null, null, false);
	}
	
	public AmortizedRandomShake (float scale, float frequency, float duration, float amortizement, float startDuration, float fadeDistance, Transform t, Transform camera, bool looping)
	{
		Init (scale, frequency, duration, amortizement, startDuration, fadeDistance, t, camera, looping);
	}
	
	
	
	/// <summary>
	/// Scales the ratio by 8 and blends entry floor mod 8 with the next one, wrapping at the end.
	/// Example: 0.3 gives 2.4, so 0.6 of entry 2 plus 0.4 of entry 3.
	/// </summary>
	static Vector3 LinearRandomShake (float totalRatio)
	{
		int idPrev = Mathf.FloorToInt (totalRatio * _randomShakeNormalizedPoints.Length);
		int id = idPrev % _randomShakeNormalizedPoints.Length;
		float weightPrev = totalRatio * _randomShakeNormalizedPoints.Length - idPrev;
		int nextId = (id + 1) % _randomShakeNormalizedPoints.Length;
		return weightPrev * _randomShakeNormalizedPoints [nextId] + (1 - weightPrev) * _randomShakeNormalizedPoints [id];
	}
	
	
	void Init (float scale, float frequency, float duration, float amortizement, float startDuration, float fadeDistance, Transform t, Transform camera, bool looping)
	{
		_inverseSquarredCameraFadeDistance = 1.0f / (fadeDistance * fadeDistance);
		_t = t;
		_camera = camera;
		_looping = looping;
		_scale = scale;
		_amortizement = amortizement;
		// One ratio unit passes all eight points, so frequency is the number of points passed per
		// second.
		_timeRatioFactor = frequency / 8;
		_duration = duration;
		_totalRatio = _timeRatioFactor * duration;
		_inverseEndStartRatio = 1.0f / (_timeRatioFactor * startDuration);
		_startEndRatio = _timeRatioFactor * startDuration;
		_inverseEndMinusEndStartRatio = 1.0f / (_totalRatio - _timeRatioFactor * startDuration);
	}
	
	public void StopFx ()
	{
		_looping = false;
		// Restarts the decay at the current ratio, so the amplitude falls from its present level
		// to zero at _totalRatio; after looping, that is one full duration away.
		_inverseEndMinusEndStartRatio = 1.0f / (_totalRatio - _currentRatio);
		_startEndRatio = _currentRatio;
	}
	
	public override bool IsFinished
	{
		get
		{
			if (_looping)
				return false;
			return _currentRatio >= _totalRatio;
		}
	}
	
	public override Vector3 Update (float dt)
	{
		_currentRatio += dt * _timeRatioFactor;
		// The decay stays 1 before _startEndRatio and falls to 0 at _totalRatio, raised to
		// _amortizement. Example: total 10, start end 2 and current 6 give 0.5, which becomes 0.25
		// with amortizement 2.
		float responseFactor;
		if (_looping)
		{
			// Pushing the end forward every frame keeps IsFinished false and leaves StopFx a full
			// duration to decay over.
			_totalRatio = _currentRatio + _duration * _timeRatioFactor;
			responseFactor = 1.0f;
		}
		else
			responseFactor = Mathf.Pow (Mathf.Clamp (1 - (_currentRatio - _startEndRatio) * _inverseEndMinusEndStartRatio, 0.0f, 1.0f), _amortizement);
		
		
		float startResponseFactor = Mathf.Clamp (_currentRatio * _inverseEndStartRatio, 0.0f, 1.0f);
		
		float cameraRatio = 1.0f;
		if (_t != null && _camera != null)
		{
			float dsqr = (_t.position - _camera.position).sqrMagnitude;
			// With a fade distance of 10 and a distance of 5, this gives 1 − 25/100 = 0.75.
			cameraRatio = 1 - Mathf.Clamp (dsqr * _inverseSquarredCameraFadeDistance, 0.0f, 1.0f);
		}
		
		
		return _scale * startResponseFactor * cameraRatio * responseFactor * LinearRandomShake (_currentRatio);
	}
}
