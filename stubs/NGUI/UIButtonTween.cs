// Stand-in for NGUI 2.x's UIButtonTween: plays the tweens of a target object, on click or when asked.
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	/// <summary>
	/// Object whose tweens are played; this object when not set.
	/// </summary>
	public GameObject tweenTarget;
	/// <summary>
	/// Play the tweens of the objects under the target too.
	/// </summary>
	public bool includeChildren = false;

	// The kit's default trigger: a click plays the tweens forward.
	void OnClick()
	{
		if (enabled) Play(true);
	}

	/// <summary>
	/// Plays every tween of the target forward or backward.
	/// </summary>
	public void Play(bool forward)
	{
		GameObject go = (tweenTarget != null) ? tweenTarget : gameObject;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		for (int i = 0; i < tweens.Length; ++i)
			tweens[i].Play(forward);
	}
}
