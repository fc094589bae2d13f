/*
 * Shows a localized narrative line beside the in-game HUD and can fade it out after a delay. Awake
 * places the label next to the HUD. DisplayWithText sets the text and arms a timer that Update
 * advances only while the game is unpaused, then attaches an alpha tween whose finish callback
 * removes it.
 */
using UnityEngine;

public class NarrativeText : MonoBehaviour
{
	[SerializeField] private UILabel	_label;
	private TweenAlpha					_tween;
	
	private bool						_waiting;
	private float						_timeAccu;
	private float						_waitingTime;
	
	/// <summary>
	/// Pixel margin from the HUD edge (x) and from the screen bottom (y).
	/// </summary>
	[SerializeField] private Vector2	_relativePlacement	= new Vector2(40, 40);
	
	#region MonoBehaviour implementation

	private void	Awake()
	{		
		transform.parent	= HUDInGameBFFControl.Instance.HUDRoot.transform;
		transform.localScale	= Vector3.one;
		
		// With the HUD on the left, the text anchors bottom-left just right of it; otherwise it
		// anchors bottom-right just left of it.
		if (HUDInGameBFFControl.Instance.HUDLeft == true)
		{
			_label.pivot			= UIWidget.Pivot.BottomLeft;
			transform.localPosition	= new Vector3(HUDInGameBFFControl.Instance.HUDRect.xMax + _relativePlacement.x, HUDInGameBFFControl.Instance.ScreenRect.yMin + _relativePlacement.y, 0);
		}
		else
		{	
			_label.pivot			= UIWidget.Pivot.BottomRight;
			transform.localPosition	= new Vector3(HUDInGameBFFControl.Instance.HUDRect.xMin - _relativePlacement.x, HUDInGameBFFControl.Instance.ScreenRect.yMin + _relativePlacement.y, 0);
		}
		
		// Width left beside the HUD minus a margin on each side: a 1024-wide screen, a 200-wide
		// HUD and a 40 margin give 744.
		_label.lineWidth	= Mathf.RoundToInt(HUDInGameBFFControl.Instance.ScreenRect.width - HUDInGameBFFControl.Instance.HUDRect.width - 2 * _relativePlacement.x);
	}
		
	private void	Update()
	{
		if (InGameScene.Paused == false && _waiting == true)
		{
			_timeAccu	+= Time.deltaTime;
			if (_timeAccu >= _waitingTime)
			{
				_timeAccu		= 0;
				_waiting		= false;
				
				_tween				= gameObject.AddComponent<TweenAlpha>();
				_tween.from			= 1f;
				_tween.to			= 0f;
				
				_tween.eventReceiver	= gameObject;
				// The tween calls DestroyTween by name on this object, so renaming that method
				// breaks the cleanup.
				_tween.callWhenFinished	= "DestroyTween";
			}
		}
	}

	private void	DestroyTween()
	{
		if (_tween != null)
		{
			Destroy(_tween);
			_tween	= null;
		}
	}
	
	#endregion

	#region Public	
	
	/// <summary>
	/// Without a duration the text stays shown until it is replaced or hidden.
	/// </summary>
	public void	DisplayWithText(string locId)
	{
		DisplayWithText(locId, false, 0f);
	}
	
	public void	DisplayWithText(string locId, float displayTextDuration)
	{
		DisplayWithText(locId, true, displayTextDuration);
	}
	
	private void	DisplayWithText(string locId, bool fade, float displayTextDuration)
	{
		// Cancels a fade in progress so the new text is not faded by the old tween.
		if (_tween != null)
		{
			Destroy(_tween);
			_tween	= null;
		}
		
		_label.GetComponent<UILabelValbezo>().KeyLoc	= locId;
		
		_label.alpha		= 1;
		_waiting			= fade;
		
		_waitingTime	= fade == true ? displayTextDuration : 0;
		_timeAccu		= 0;		
	}
	public void	Hide()
	{
		gameObject.SetActive(false);
	}

	public void	DisplayText()
	{
		gameObject.SetActive(true);
	}
	
	#endregion
}
