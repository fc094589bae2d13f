/*
 * Moves UI objects between an off-screen offset and the view origin along one axis, or snaps them
 * to the origin at once. Callers pick a direction with SetTransition and then queue moves with
 * Transit, which captures that direction. Each frame, Update refreshes the camera size from the UI
 * root and camera. It then moves queued transitions into the active list and advances each one,
 * dropping those that report they are finished. Each position is a ratio times the camera width or
 * height, and the object's z is kept.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class MenuTransitionManager : MonoBehaviour 
{
	#region Singleton
	private static MenuTransitionManager _instance = null;
	public static MenuTransitionManager Instance
	{
		get {return _instance;}
	}
	#endregion
	
	
	#region public enums
	/// <summary>
	/// Hard typed Transition types available. Add any more as and when you need
	/// Else you can leave it untouched
	/// </summary>
	public enum EMenuTransition
	{
		FROM_LEFT,
		FROM_RIGHT,
		FROM_BOTTOM,
		FROM_TOP,
		IMMEDIATE,
	}
	#endregion
	
	
	#region private inner class
	/// <summary>
	/// A transition's properties are all listed in the class - MenuTransition
	/// </summary>
	private class MenuTransition
	{
		private EMenuTransition _eTransitionType;
		private GameObject _go;
		private Action _callback;
		private float _ratio;
		private bool _transitIn = true;
		
		public MenuTransition(EMenuTransition eTransitionType,
							  bool transitIn,
							  GameObject go,
							  Action callback)
		{
			_eTransitionType = eTransitionType;
			_transitIn = transitIn;
			_go= go;
			_callback = callback;
			
			// In-transitions run from -1, one full screen away, to 0, the origin. Out-transitions
			// run from 0 to 1.
			_ratio = _transitIn ? -1f : 0f;
		}
		
		/// <summary>
		/// The update is called frame by frame - set the positions of the gameObject
		/// </summary>
		public bool Update(float dt, MenuTransitionManager manager)
		{
			float velocity = manager.TransitionSpeed;
			// Min stops the ratio exactly at its target. For example, with speed 3 and a dt of
			// 0.1, the ratio goes from -1 to -0.7, so an in-move lasts about a third of a second.
			_ratio = Mathf.Min(_ratio + dt * velocity, _transitIn ? 0.0f : 1.0f);
			
			switch(_eTransitionType)
			{
				case EMenuTransition.FROM_LEFT:
				{
					// x and y are replaced and only z is kept. A ratio of -1 gives x =
					// -CameraWidth, and a ratio of 1 gives x = +CameraWidth.
					_go.transform.localPosition = _ratio * Vector3.right * manager.CameraWidth + _go.transform.localPosition.z * Vector3.forward;
					break;
				}
				case EMenuTransition.FROM_RIGHT:
				{
					// Mirror of FROM_LEFT: a ratio of -1 places the object at x = +CameraWidth.
					_go.transform.localPosition = _ratio * Vector3.left * manager.CameraWidth + _go.transform.localPosition.z * Vector3.forward;
					break;
				}
				case EMenuTransition.FROM_BOTTOM:
				{
					// Same as the horizontal cases, but uses y and CameraHeight: a ratio of -1
					// gives y = -CameraHeight.
					_go.transform.localPosition = _ratio * Vector3.up * manager.CameraHeight + _go.transform.localPosition.z * Vector3.forward;
					break;
				}
				case EMenuTransition.FROM_TOP:
				{
					_go.transform.localPosition = _ratio * Vector3.down * manager.CameraHeight + _go.transform.localPosition.z * Vector3.forward;
					break;
				}
				case EMenuTransition.IMMEDIATE:
				{
					// Ignores the ratio and the in/out flag, and finishes on its first frame.
					_go.transform.localPosition = _go.transform.localPosition.z * Vector3.forward;
					
					if (_callback != null) _callback();
					
					return true;
				}
			}
			
			// Transition done - return true to get removed from the queue
			if (_transitIn && _ratio >= 0.0f)
			{
				// The clamp makes the ratio land exactly on 0 or 1, so the callback runs once and
				// true removes the transition.
				if (_callback != null) _callback();
				
				return true;
			}
			else if (!_transitIn && _ratio >= 1.0f)
			{
				if (_callback != null) _callback();
				
				return true;
			}
			
			// False keeps the transition active for the next frame.
			return false;
		}
	}
	#endregion
	
	#region public functions
	/// <summary>
	/// Get CameraHeight
	/// </summary>
	public float CameraHeight
	{
		get {return _cameraHeight;}
	}
	
	/// <summary>
	/// Get CameraWidth
	/// </summary>
	public float CameraWidth
	{
		get {return _cameraWidth;}
	}
	/// <summary>
	/// Returns the current transition speed
	/// </summary>
	/// <returns>
	/// The transition speed
	/// </returns>
	public float TransitionSpeed
	{
		get {return _transitionSpeed;}
	}
	#endregion
	
	#region public properties
	[SerializeField]
	private UIRoot _uiRoot;
	[SerializeField]
	private Camera _uiCamera;
	/// <summary>
	/// These defaults are used until UpdateCameraInfos first succeeds.
	/// </summary>
	private float _cameraHeight = 1080f;
	private float _cameraWidth = 720f;
	
	[SerializeField]
	private float _transitionSpeed = 3.0f;
	private EMenuTransition _currentTransition = EMenuTransition.IMMEDIATE;
	#endregion
	
	#region private properties
	private List<MenuTransition> _activeTransitions = new List<MenuTransition>();
	/// <summary>
	/// Transit adds here rather than to the active list, because callbacks run inside RemoveAll. A
	/// Transit call made from a callback therefore starts on the next frame and never changes the
	/// list being iterated.
	/// </summary>
	private List<MenuTransition> _toBeAddedTransitions = new List<MenuTransition>();
	#endregion
	
	#region MonoBehaviour functions
	void Awake()
	{
		// The last instance to wake becomes Instance, and Instance is null before any Awake.
		_instance = this;
	}
	
	void Update() 
	{
		UpdateCameraInfos();
		
		float deltaTime = Time.deltaTime;
		
		_activeTransitions.AddRange(_toBeAddedTransitions);
		_toBeAddedTransitions.Clear();
		
		// Calls each transition's Update exactly once per frame and removes those that return
		// true.
		_activeTransitions.RemoveAll(
			delegate(MenuTransition obj)
			{
				return obj.Update(deltaTime, this);
			});
	}
	#endregion
	
	#region public internal funtions
	/// <summary>
	/// API function for transitioning menus - either in or out.
	/// The callback is invoked when the transition is complete
	/// </summary>
	/// <param name="transitIn">
	/// Boolean : true if the GameObject has to move inside the view, false if it has to move out of it
	/// </param>
	/// <param name="go">
	/// GameObject to transit (could be anything from button to a collection of controllers)
	/// </param>
	/// <param name="callback">
	/// A function that is called when the transition is done
	/// </param>
	public void Transit(bool transitIn, GameObject go, Action callback)
	{
		// The direction is fixed now, so a later SetTransition call does not change moves already
		// queued.
		_toBeAddedTransitions.Add(new MenuTransition(_currentTransition, transitIn, go, callback));
	}
	
	/// <summary>
	/// Set the current transition type by calling this function
	/// </summary>
	/// <param name="eTransition">
	/// EMenuTransition - Transition Identifier (From this class)
	/// which will set the proper transition for all subsequent menu transitions
	/// </param>
	public void SetTransition(EMenuTransition eTransition)
	{
		_currentTransition = eTransition;
	}
	#endregion
	
	#region private internal functions
	private void UpdateCameraInfos()
	{
		if (_uiRoot == null || _uiCamera == null)
		{
			// On error the previous sizes stay in use.
			ValbezoDebug.LogError("[Menu.MenuTransitionManager] Wrongly configured!");
			return;
		}
		
		_cameraHeight = _uiRoot.manualHeight;
		// Width is derived from height, for example an aspect of 16/9 with a manualHeight of 1080
		// gives 1920.
		_cameraWidth = _uiCamera.aspect * _cameraHeight;
	}
	#endregion
}
