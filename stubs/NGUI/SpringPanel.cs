// Stand-in for NGUI's SpringPanel: pulls a panel towards a local position over the frames, keeping its clip area in place.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	/// <summary>
	/// Local position the panel is pulled to.
	/// </summary>
	public Vector3 target;
	/// <summary>
	/// Pull of the spring: each second the distance left shrinks by a factor e^strength (0 does not move).
	/// </summary>
	public float strength = 12f;
	/// <summary>
	/// Called once the panel has arrived.
	/// </summary>
	public OnFinished onFinished;

	UIPanel _movedPanel;

	void Update()
	{
		if (_movedPanel == null) _movedPanel = GetComponent<UIPanel>();

		Transform t = transform;
		Vector3 before = t.localPosition;
		float k = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 after = new Vector3(
			before.x + (target.x - before.x) * k,
			before.y + (target.y - before.y) * k,
			before.z + (target.z - before.z) * k);

		float dx = target.x - after.x;
		float dy = target.y - after.y;
		float dz = target.z - after.z;
		bool arrived = dx * dx + dy * dy + dz * dz < 1e-4f;
		if (arrived) after = target;

		t.localPosition = after;
		if (_movedPanel != null)
		{
			Vector3 scale = t.localScale;
			Vector4 clip = _movedPanel.clipRange;
			float ox = (scale.x != 0f) ? (after.x - before.x) / scale.x : 0f;
			float oy = (scale.y != 0f) ? (after.y - before.y) / scale.y : 0f;
			_movedPanel.clipRange = new Vector4(clip.x - ox, clip.y - oy, clip.z, clip.w);
		}

		if (arrived)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>
	/// Starts pulling the object's panel towards the local position pos (reusing the object's spring if it has one).
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
