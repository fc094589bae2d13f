// Stand-in for NGUI 2.x's UIButtonMessage: on a click, sends a message by name to a target object.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	/// <summary>
	/// Object that receives the message; this object when not set.
	/// </summary>
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
