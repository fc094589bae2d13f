// Stand-in for NGUI's UIRoot: the top of a UI hierarchy, of a fixed virtual height; keeps the list of live roots.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>
	/// Roots that are enabled and active.
	/// </summary>
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>
	/// Height of the UI in virtual pixels.
	/// </summary>
	public int manualHeight = 720;

	/// <summary>
	/// Height the UI is laid out for: the root is of fixed size, so this is manualHeight (at least 2).
	/// </summary>
	public int activeHeight
	{
		get { return (manualHeight < 2) ? 2 : manualHeight; }
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
