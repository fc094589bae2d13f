// Stand-in for NGUI's UICamera: the camera that sends UI events; here the host sends them with Tap.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> _uiCameras = new List<UICamera>();

	/// <summary>
	/// Object under the touch or pointer, null when none.
	/// </summary>
	public static GameObject hoveredObject;

	/// <summary>
	/// Camera of the first enabled UI camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < _uiCameras.Count; ++i)
			{
				if (_uiCameras[i] != null) return _uiCameras[i].GetComponent<Camera>();
			}
			return null;
		}
	}

	void OnEnable()
	{
		if (!_uiCameras.Contains(this)) _uiCameras.Add(this);
	}

	void OnDisable()
	{
		_uiCameras.Remove(this);
	}

	/// <summary>
	/// Host API: taps the object as a touch on it would. The touch is over the object while it lasts (hoveredObject),
	/// it gets OnPress(true), OnPress(false) and OnClick, then the finger leaves (hoveredObject back to null).
	/// A touch only reaches an active object whose collider, if it has one, is enabled; any other tap does nothing.
	/// </summary>
	public static void Tap(GameObject target)
	{
		if (target == null || !target.activeInHierarchy) return;
		Collider col = target.GetComponent<Collider>();
		if (col != null && !col.enabled) return;

		hoveredObject = target;
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		hoveredObject = null;
	}
}
