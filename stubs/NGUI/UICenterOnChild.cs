// Stand-in for NGUI's UICenterOnChild: springs the draggable panel above it so the child nearest the panel's centre is centred.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	// Strength of the spring that moves the panel.
	const float SpringStrength = 9f;

	/// <summary>
	/// Called when the panel has arrived on the centred child.
	/// </summary>
	public SpringPanel.OnFinished onFinished;

	GameObject _centeredObject;

	/// <summary>
	/// The child centred last.
	/// </summary>
	public GameObject centeredObject
	{
		get { return _centeredObject; }
	}

	void OnEnable()
	{
		Recenter();
	}

	void Recenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null || drag.panel == null) return;
		Transform panelTrans = drag.panel.cachedTransform;
		Vector4 clip = drag.panel.clipRange;

		Transform closest = null;
		Vector3 closestPos = new Vector3(0f, 0f, 0f);
		float best = float.MaxValue;
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform child = trans.GetChild(i);
			if (!child.gameObject.activeInHierarchy) continue;
			Vector3 p = NGUITools.ToAncestorSpace(child, panelTrans, new Vector3(0f, 0f, 0f));
			float dx = p.x - clip.x;
			float dy = p.y - clip.y;
			float d = dx * dx + dy * dy;
			if (d < best)
			{
				best = d;
				closest = child;
				closestPos = p;
			}
		}
		if (closest == null) return;

		_centeredObject = closest.gameObject;
		Vector3 scale = panelTrans.localScale;
		Vector3 pos = panelTrans.localPosition;
		Vector3 target = new Vector3(
			pos.x - (closestPos.x - clip.x) * scale.x,
			pos.y - (closestPos.y - clip.y) * scale.y,
			pos.z);
		SpringPanel.Begin(drag.panel.gameObject, target, SpringStrength).onFinished = onFinished;
	}
}
