/*
 * Scales its object by the curve value at its distance from world x 0 while within one unit,
 * otherwise to one.
 */
using UnityEngine;

public class ScalingOnCenter : MonoBehaviour {
	
	[SerializeField]
	private AnimationCurve curve;
	
	void Update () {
		if(transform.position.x > -1 && transform.position.x < 1)
		{
			float coef = curve.Evaluate(Mathf.Abs(transform.position.x));
			gameObject.transform.localScale = Vector3.one * coef;
		}
		else
		{
			gameObject.transform.localScale = Vector3.one;
		}
	}
}
