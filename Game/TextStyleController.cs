/*
 * Wraps the label text in a prefix and suffix and plays a SimpleFx animation on it, remembering
 * the style id it was launched with. Launch reports completion through the static finished event
 * with that id and then clears the id; LaunchSpecific hands completion to the caller's callback
 * instead, so no event is raised.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TextStyleController : MonoBehaviour
{
	#region Members

	[SerializeField] private UILabel        _degats ;
	[SerializeField] private SimpleFx		_animation;
	[SerializeField] private string 		 _prefixe;
	[SerializeField] private string 		 _suffixe;
	[SerializeField] private ValbezoTimer		_idleTimer;

	private List<SimpleFx> _seqSimpleFx = new List<SimpleFx>();

	private string _styleId = string.Empty;

	#endregion
	
	#region Events
		
	public delegate void TextStyleControllerFinishedEvent( GameObject go, string styleId );
	public static event TextStyleControllerFinishedEvent OnTextStyleControllerFinishedEvent;
	#endregion

	#region Monobehaviour Methods
	void Start () {
		
	}
	
	void Update () {

	}
	#endregion


	#region Methods

	public void Launch(string styleId)
	{
		// Builds on the current text, so launching again without resetting the text adds the
		// prefix and suffix a second time.
		_degats.text = _prefixe + _degats.text +_suffixe;

		_animation.StartFx(AnimationFinished);

		_styleId = styleId;
	}

	public void LaunchSpecific(string styleId, Action<GameObject> callback)
	{
		_degats.text = _prefixe + _degats.text + _suffixe;
		
		_animation.StartFx(callback);
		
		_styleId = styleId;
	}
	
	private void AnimationFinished(GameObject go)
	{
		if (OnTextStyleControllerFinishedEvent != null) {
			OnTextStyleControllerFinishedEvent(gameObject, _styleId);
		}

		_styleId = string.Empty;
	}
	#endregion
}
