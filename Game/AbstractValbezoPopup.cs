/*
 * Base of every popup. NotificationsManager shows one at a time: it clones the prefab under a
 * parent, fills args, linkedPrefab and bDestroyOnFinish, adds its dismissal callback to
 * onFinishedPopup and calls ShowPopup(args). A popup closes itself through OnFinish, which raises
 * onFinishedPopup, destroys (or hides) the popup and lets NotificationsManager show the next one.
 * The device back key reaches the popup on screen through NavigationManager as OnBackActionCalled.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbstractValbezoPopup : MonoBehaviour
{
	/// <summary>
	/// Arguments the popup was shown with.
	/// </summary>
	public object[] args;

	/// <summary>
	/// Set on the clones made by NotificationsManager: OnFinish destroys them; a popup shown in
	/// place is only hidden.
	/// </summary>
	public bool bDestroyOnFinish = false;

	/// <summary>
	/// The prefab this popup was cloned from.
	/// </summary>
	public AbstractValbezoPopup linkedPrefab;

	/// <summary>
	/// Where the popup stood before NotificationsManager moved it aside for a prior popup.
	/// </summary>
	public Vector3 startPos;

	/// <summary>
	/// Raised once when the popup is finished (closed).
	/// </summary>
	public event System.Action onFinishedPopup;

	/// <summary>
	/// Enabled popups not yet finished, oldest first; the last one is on top.
	/// </summary>
	private static List<AbstractValbezoPopup> _openPopups = new List<AbstractValbezoPopup>();

	/// <summary>
	/// The popup on top of the others (the one the player sees), or null.
	/// </summary>
	public static AbstractValbezoPopup PopupOnScreen
	{
		get
		{
			_openPopups.RemoveAll(popup => popup == null);
			return _openPopups.Count > 0 ? _openPopups[_openPopups.Count - 1] : null;
		}
	}

	public virtual void ShowPopup(object[] args)
	{
		this.args = args;
	}

	/// <summary>
	/// The device back key, while this popup is on screen; closes it unless overridden.
	/// </summary>
	public virtual void OnBackActionCalled()
	{
		OnFinish();
	}

	protected void OnFinish()
	{
		_openPopups.Remove(this);

		if (onFinishedPopup != null)
		{
			System.Action finished = onFinishedPopup;
			onFinishedPopup = null;
			finished();
		}

		if (bDestroyOnFinish)
		{
			Destroy(gameObject);
		}
		else
		{
			NavigationManager.SetActiveState(transform, false);
		}

		NotificationsManager.OnPopupFinished();
	}

	private void OnEnable()
	{
		_openPopups.Remove(this);
		_openPopups.Add(this);
	}

	private void OnDisable()
	{
		_openPopups.Remove(this);
	}
}
