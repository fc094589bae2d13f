/*
 * Shows loading progress on a UI slider. The UI root starts hidden in Awake, Enable shows or hides
 * it through NavigationManager, and Progress clamps values to 0..1.
 */
using UnityEngine;

public class LoadingScreenController : MonoBehaviour 
{
	public UILabel _loadingText;
	public UIRoot _root;
	public UISlider _slider;
	[SerializeField]
	private Camera _loadingCam;
	
	private bool _enable;
	private float _progress;
	
	void Awake()
	{
		_root.gameObject.SetActive(false);
	}
	
	public bool Enable
	{
		get{ return _enable; }
		set
		{
			NavigationManager.SetActiveState(_root.transform, value);
			_enable = value;
		}
	}
	
	public float Progress
	{
		get{ return _progress; }
		set 
		{
			// Example: 1.4 is stored and shown as 1, and -0.2 as 0. The value is kept even when no
			// slider is assigned.
			_progress = Mathf.Clamp01(value);
			if(_slider != null)
			{
				_slider.sliderValue = Mathf.Clamp01(value);
			}
		}
	}
}
