/*
 * Switches the UI between screens, each one an NGUI panel, one switch at a time.
 * LaunchSwitchStatic(from, to, transition): the from screen gets onSwitchStartExit, leaves (slides
 * out, fades out, or goes at once when the transition is None), gets onSwitchFinishExit and is
 * deactivated; then the to screen is activated, gets onSwitchMiddle, comes in (from the edge that
 * the transition names, or fading in) and gets onSwitchFinished. Either screen can be null. The
 * messages go to the screen's own object. The steps advance in Update, so even a switch without
 * transition ends on a later frame, and the colliders of both screens stay off until it ends. A
 * switch asked for while another runs starts when that one ends.
 * Update also takes the device back key: the handler set in BackNavigationAndroidHandler gets it
 * first (an ad is on screen), otherwise the popup on screen gets OnBackActionCalled, and with no
 * popup OnBack goes to the screen switched to last or, up its parents, the screen that holds it (a
 * tab's screen), as its back button sends. Where none of them has OnBack, the key switches back to
 * the screen that the current one was switched from (Help and Credits go back to Options), unless
 * that one was shown over the game or a tab with no screen before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class NavigationManager : MonoBehaviour
{
	#region Singleton
	private static NavigationManager _instance = null;

	/// <summary>
	/// The manager of the scene; one is made on a new object when the scene has none.
	/// </summary>
	public static NavigationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				ValbezoDebug.LogWarning("[Navigation] No NavigationManager in the scene, creating one.");
				new GameObject("NavigationManager").AddComponent<NavigationManager>();
			}
			return _instance;
		}
	}
	#endregion

	#region Members
	private class SwitchRequest
	{
		public UIPanel from;
		public UIPanel to;
		public ETransitionType transition;
	}

	private enum ESwitchStep
	{
		Exit,
		Enter
	}

	/// <summary>
	/// Time taken by each half of a switch (the from screen leaving, then the to screen coming in).
	/// </summary>
	[SerializeField]
	private float _halfTransitionDuration = 0.25f;

	private bool _isSwitching = false;
	private SwitchRequest _current = null;
	private ESwitchStep _step = ESwitchStep.Exit;
	private float _elapsed = 0.0f;
	private Vector3 _fromStartPosition = Vector3.zero;
	private Vector3 _moveFrom = Vector3.zero;
	private Vector3 _moveTo = Vector3.zero;
	private float _fromStartAlpha = 1.0f;
	private float _toAlpha = 1.0f;
	private UIPanel _currentScreen = null;

	private List<SwitchRequest> _waitingSwitches = new List<SwitchRequest>();
	private List<Collider> _disabledColliders = new List<Collider>();
	// Each screen and the screen it was switched from (null: shown with no screen before it).
	private Dictionary<UIPanel, UIPanel> _switchedFrom = new Dictionary<UIPanel, UIPanel>();

	/// <summary>
	/// Receives the device back key before anything else while it is set (e.g. by whoever shows
	/// an ad, until the ad is closed).
	/// </summary>
	public System.Action BackNavigationAndroidHandler { get; set; }
	#endregion

	#region Static accessors
	/// <summary>
	/// The screen most recently switched to, or null once it has been switched away.
	/// </summary>
	public static UIPanel CurrentScreen
	{
		get { return _instance != null ? _instance._currentScreen : null; }
	}

	/// <summary>
	/// True from LaunchSwitchStatic until the switch (and those asked for meanwhile) has ended.
	/// </summary>
	public static bool IsSwitching
	{
		get { return _instance != null && _instance._isSwitching; }
	}

	public static void LaunchSwitchStatic(UIPanel fromPanel, UIPanel toPanel)
	{
		LaunchSwitchStatic(fromPanel, toPanel, ETransitionType.None);
	}

	public static void LaunchSwitchStatic(UIPanel fromPanel, UIPanel toPanel, ETransitionType transition)
	{
		SwitchRequest request = new SwitchRequest();
		request.from = fromPanel;
		request.to = toPanel;
		request.transition = transition;
		Instance.LaunchSwitch(request);
	}

	/// <summary>
	/// Activates or deactivates an object of the UI at once, without transition or message.
	/// </summary>
	public static void SetActiveState(Transform target, bool state)
	{
		target.gameObject.SetActive(state);
	}
	#endregion

	#region MonoBehaviour
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else if (_instance != this)
		{
			ValbezoDebug.LogError("[Navigation] NavigationManager must be unique!");
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackKey();
		}

		if (_isSwitching)
		{
			AdvanceSwitch(Time.deltaTime);
		}
	}
	#endregion

	#region Back key and exit
	private void OnBackKey()
	{
		if (BackNavigationAndroidHandler != null)
		{
			BackNavigationAndroidHandler();
			return;
		}

		if (_isSwitching)
		{
			return;
		}

		AbstractValbezoPopup popup = AbstractValbezoPopup.PopupOnScreen;
		if (NotificationsManager.DisplayingPopup && popup != null)
		{
			popup.OnBackActionCalled();
		}
		else if (_currentScreen != null)
		{
			for (Transform t = _currentScreen.transform; t != null; t = t.parent)
			{
				if (HandlesBack(t.gameObject))
				{
					t.gameObject.SendMessage("OnBack", null, SendMessageOptions.DontRequireReceiver);
					return;
				}
			}
			UIPanel from, beforeFrom;
			if (_switchedFrom.TryGetValue(ScreenOf(_currentScreen), out from) && from != null
				&& !(_switchedFrom.TryGetValue(from, out beforeFrom) && beforeFrom == null))
			{
				LaunchSwitchStatic(_currentScreen, from, ETransitionType.FromLeft);
			}
		}
	}

	private static bool HandlesBack(GameObject screen)
	{
		foreach (MonoBehaviour script in screen.GetComponents<MonoBehaviour>())
		{
			if (script.GetType().GetMethod("OnBack", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The screen that holds a panel: the top panel above it (a tab's screen), else the panel.
	/// </summary>
	private static UIPanel ScreenOf(UIPanel panel)
	{
		UIPanel screen = panel;
		for (Transform t = panel.transform.parent; t != null; t = t.parent)
		{
			UIPanel above = t.GetComponent<UIPanel>();
			if (above != null)
			{
				screen = above;
			}
		}
		return screen;
	}

	/// <summary>
	/// Notes where the to screen was switched from; a switch back to that screen forgets it.
	/// </summary>
	private void RememberSwitch(UIPanel from, UIPanel to)
	{
		UIPanel back;
		from = from != null ? ScreenOf(from) : null;
		to = ScreenOf(to);
		if (from == to)
		{
			return;
		}
		if (from != null && _switchedFrom.TryGetValue(from, out back) && back == to)
		{
			_switchedFrom.Remove(from);
		}
		else
		{
			_switchedFrom[to] = from;
		}
	}

	/// <summary>
	/// Quits the game; the game saves on its way out (ValbezoGame.OnApplicationQuit).
	/// </summary>
	public void OnExitGame()
	{
		ValbezoDebug.Log("[Navigation] Exit game");
		Application.Quit();
	}
	#endregion

	#region Switch
	private void LaunchSwitch(SwitchRequest request)
	{
		if (_isSwitching)
		{
			_waitingSwitches.Add(request);
			return;
		}
		StartSwitch(request);
	}

	private void StartSwitch(SwitchRequest request)
	{
		_isSwitching = true;
		_current = request;
		if (request.to != null)
		{
			RememberSwitch(request.from, request.to);
		}

		if (_current.from != null)
		{
			_step = ESwitchStep.Exit;
			_elapsed = 0.0f;
			_fromStartPosition = _current.from.transform.localPosition;
			_fromStartAlpha = _current.from.alpha;
			_moveFrom = _fromStartPosition;
			_moveTo = _fromStartPosition - EdgeOffset(_current.from, _current.transition);
			DisableColliders(_current.from);
			_current.from.gameObject.SendMessage("onSwitchStartExit", null, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			StartEnter();
		}
	}

	private void StartEnter()
	{
		_step = ESwitchStep.Enter;
		_elapsed = 0.0f;

		UIPanel to = _current.to;
		if (to == null)
		{
			return;
		}

		SetActiveState(to.transform, true);
		_currentScreen = to;

		// A screen comes in towards the origin of its parent, keeping its depth (z).
		Vector3 position = to.transform.localPosition;
		_moveTo = new Vector3(0.0f, 0.0f, position.z);
		_moveFrom = _moveTo + EdgeOffset(to, _current.transition);
		if (IsMove(_current.transition))
		{
			to.transform.localPosition = _moveFrom;
		}
		else if (_current.transition == ETransitionType.Fade)
		{
			_toAlpha = to.alpha;
			to.alpha = 0.0f;
		}

		to.gameObject.SendMessage("onSwitchMiddle", null, SendMessageOptions.DontRequireReceiver);
		DisableColliders(to);
	}

	private void AdvanceSwitch(float deltaTime)
	{
		_elapsed += deltaTime;
		float duration = _current.transition == ETransitionType.None ? 0.0f : _halfTransitionDuration;
		float ratio = duration > 0.0f ? Mathf.Clamp01(_elapsed / duration) : 1.0f;

		if (_step == ESwitchStep.Exit)
		{
			UIPanel from = _current.from;
			if (from != null && IsMove(_current.transition))
			{
				from.transform.localPosition = Vector3.Lerp(_moveFrom, _moveTo, ratio);
			}
			else if (from != null && _current.transition == ETransitionType.Fade)
			{
				from.alpha = Mathf.Lerp(_fromStartAlpha, 0.0f, ratio);
			}
			if (ratio < 1.0f)
			{
				return;
			}

			if (from != null)
			{
				from.gameObject.SendMessage("onSwitchFinishExit", null, SendMessageOptions.DontRequireReceiver);
				SetActiveState(from.transform, false);
				// Put back as it was, for the next time it is shown.
				if (IsMove(_current.transition))
				{
					from.transform.localPosition = _fromStartPosition;
				}
				else if (_current.transition == ETransitionType.Fade)
				{
					from.alpha = _fromStartAlpha;
				}
				if (_currentScreen == from)
				{
					_currentScreen = null;
				}
			}
			StartEnter();

			if (_current.transition != ETransitionType.None && _current.to != null)
			{
				return;
			}
		}
		else
		{
			UIPanel to = _current.to;
			if (to != null && IsMove(_current.transition))
			{
				to.transform.localPosition = Vector3.Lerp(_moveFrom, _moveTo, ratio);
			}
			else if (to != null && _current.transition == ETransitionType.Fade)
			{
				to.alpha = Mathf.Lerp(0.0f, _toAlpha, ratio);
			}
			if (ratio < 1.0f)
			{
				return;
			}
		}

		EndSwitch();
	}

	private void EndSwitch()
	{
		RestoreColliders();

		if (_current.to != null)
		{
			_current.to.gameObject.SendMessage("onSwitchFinished", null, SendMessageOptions.DontRequireReceiver);
		}

		_current = null;
		if (_waitingSwitches.Count > 0)
		{
			SwitchRequest next = _waitingSwitches[0];
			_waitingSwitches.RemoveAt(0);
			StartSwitch(next);
		}
		else
		{
			_isSwitching = false;
		}
	}

	private static bool IsMove(ETransitionType transition)
	{
		return transition == ETransitionType.FromTop || transition == ETransitionType.FromBottom
			|| transition == ETransitionType.FromRight || transition == ETransitionType.FromLeft;
	}

	/// <summary>
	/// Offset from the origin to the edge the transition names: one screen width or height, in the
	/// units of the UI root above the panel (the screen's pixels when there is none).
	/// </summary>
	private static Vector3 EdgeOffset(UIPanel panel, ETransitionType transition)
	{
		float height = Screen.height;
		UIRoot root = panel.GetComponentInParent<UIRoot>();
		if (root != null)
		{
			height = root.activeHeight;
		}
		float width = Screen.height > 0 ? height * Screen.width / Screen.height : height;

		switch (transition)
		{
			case ETransitionType.FromTop:
				return new Vector3(0.0f, height, 0.0f);
			case ETransitionType.FromBottom:
				return new Vector3(0.0f, -height, 0.0f);
			case ETransitionType.FromRight:
				return new Vector3(width, 0.0f, 0.0f);
			case ETransitionType.FromLeft:
				return new Vector3(-width, 0.0f, 0.0f);
			default:
				return Vector3.zero;
		}
	}

	private void DisableColliders(UIPanel panel)
	{
		foreach (Collider col in panel.GetComponentsInChildren<Collider>())
		{
			if (col.enabled)
			{
				col.enabled = false;
				_disabledColliders.Add(col);
			}
		}
	}

	private void RestoreColliders()
	{
		foreach (Collider col in _disabledColliders)
		{
			if (col != null)
			{
				col.enabled = true;
			}
		}
		_disabledColliders.Clear();
	}
	#endregion
}
