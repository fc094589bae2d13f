/*
 * Contract for adding random camera shakes defined by scale, frequency, duration, amortizement and
 * start duration. Each kind comes in a plain form and one that also takes a camera distance
 * amortizement and a Transform. The looping variants return the AmortizedRandomShake they create,
 * so the caller keeps a handle to that shake.
 */
using UnityEngine;

using Valbezo.Utils;

public interface IShackableCameraController
{
	void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration);
	//If T is included, it will shake the camera (used as pivot)  on the max distance axis from the camera to T, 
	//with a scale relative to the max distance between T and the camera bouding box 
	void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration, float cameraDistanceAmortizement, Transform t);
	
	//Looping ( actions are same as before )
	AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration);
	AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration, float cameraDistanceAmortizement, Transform t);
}
