// Stand-in for NGUI's NGUITools: helpers to add children, sprites and widgets, switch objects on and off, and destroy them.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Volume of the UI sounds, 0..1.
	/// </summary>
	public static float soundVolume = 1f;

	/// <summary>
	/// Instantiates the prefab under the parent, at local position zero, no rotation, scale one, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		return Attach(go, parent);
	}

	/// <summary>
	/// Adds a new child object holding a widget of type T, drawn above the widgets already under go.
	/// </summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = DepthAbove(go);
		GameObject child = NewChild(go, typeof(T).Name);
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		UIPanel panel = FindInParents<UIPanel>(go);
		if (panel != null) panel.AddWidget(widget);
		return widget;
	}

	/// <summary>
	/// Adds a new child sprite showing the atlas's sprite of that name.
	/// </summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>
	/// Activates the object and all the objects under it, or deactivates the object.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	/// <summary>
	/// Activates or deactivates the object itself only.
	/// </summary>
	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go == null) return;
		go.SetActive(state);
	}

	/// <summary>
	/// Activates (with all under them) or deactivates the children of the object, not the object itself.
	/// </summary>
	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null) return;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
			SetActive(t.GetChild(i).gameObject, state);
	}

	/// <summary>
	/// Destroys the object at the frame's end, as Object.Destroy; a game object leaves its parent at once, so that the
	/// parent's child count drops now (a list refilled in the same frame counts only the new children).
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject) ((GameObject)obj).transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>
	/// Tells the widgets under the object that their parents changed: each joins the panel now above it.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		if (go == null) return;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIPanel panel = FindInParents<UIPanel>(widgets[i].gameObject);
			if (panel != null) panel.AddWidget(widgets[i]);
			else if (widgets[i]._holdingPanel != null) widgets[i]._holdingPanel.RemoveWidget(widgets[i]);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
			Activate(t.GetChild(i));
	}

	static GameObject NewChild(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		return Attach(go, parent);
	}

	/// <summary>Puts go under parent at its origin, unrotated, unscaled, on the parent's layer.</summary>
	static GameObject Attach(GameObject go, GameObject parent)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// A depth drawn above every widget under go: one more than the deepest of them, 0 when there is none.
	static int DepthAbove(GameObject go)
	{
		int above = 0;
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>())
			above = System.Math.Max(above, widget.depth + 1);
		return above;
	}

	// The component T on the object or on the nearest of its parents.
	internal static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		Transform t = go.transform;
		while (t != null)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
			t = t.parent;
		}
		return null;
	}

	// A point given in t's local space, expressed in the local space of its ancestor (or the world, if it is none).
	internal static Vector3 ToAncestorSpace(Transform t, Transform ancestor, Vector3 p)
	{
		while (t != null && t != ancestor)
		{
			Vector3 s = t.localScale;
			p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
			Vector3 o = t.localPosition;
			p = new Vector3(p.x + o.x, p.y + o.y, p.z + o.z);
			t = t.parent;
		}
		return p;
	}

	// Bounds of the active widgets at or under content, in the local space of relativeTo; false when there are none.
	// A widget covers a 1 x 1 rectangle of its own space, placed by its pivot.
	internal static bool WidgetBounds(Transform content, Transform relativeTo, out Vector3 min, out Vector3 max)
	{
		min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		bool any = false;
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!w.enabled) continue;
			Vector2 o = w.PivotOffset();
			for (int c = 0; c < 4; ++c)
			{
				Vector3 corner = new Vector3(o.x + ((c & 1) != 0 ? 1f : 0f), o.y + ((c & 2) != 0 ? 1f : 0f), 0f);
				Vector3 p = ToAncestorSpace(w.cachedTransform, relativeTo, corner);
				if (p.x < min.x) min.x = p.x;
				if (p.y < min.y) min.y = p.y;
				if (p.z < min.z) min.z = p.z;
				if (p.x > max.x) max.x = p.x;
				if (p.y > max.y) max.y = p.y;
				if (p.z > max.z) max.z = p.z;
			}
			any = true;
		}
		return any;
	}

	// The children that a grid or table places: the active ones, in hierarchy order.
	internal static List<Transform> LayoutChildren(Transform parent)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			if (child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}
}
