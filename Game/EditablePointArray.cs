/*
 * A component that stores an editable list of points and draws them as editor gizmos: lines to the
 * object's origin, a polyline through the points, and wire spheres. Points are kept either in the
 * object's local space or in world space, and the GameObjectChildren setter converts the stored
 * values when that mode changes. Each gizmo element is drawn by exactly one of the two draw
 * callbacks, depending on its "only when selected" flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditablePointArray : MonoBehaviour , System.Collections.IEnumerable
{
	#region Public Properties 

	public int Count
	{
		get { return points.Length; }
	}
	
	/// <summary>
	/// Reading an out-of-range index throws as array access does, while writing one is silently
	/// ignored.
	/// </summary>
	public Vector3 this[int i]
	{
		get
		{
			return points[i];
		}
		set
		{
			if (i >= 0 && i < points.Length)
			{
				points[i] = value;
			}
		}
	}
	
	/// <summary>
	/// Conversion runs only when the value actually changes, so setting the same mode twice does
	/// not transform the points twice.
	/// </summary>
	public bool GameObjectChildren
	{
		get { return m_bGameObjectChildren; }
		set
		{
			if (m_bGameObjectChildren && !value)
			{
				TransformPointsToAbsoluteCoordinate();
			}
			if (!m_bGameObjectChildren && value)
			{
				TransformPointsToGameObjectCoordinate();
			}
			m_bGameObjectChildren = value;
		}
	}
	
	#endregion
	#region Public variables

	public EditorHelper editorHelper = new EditorHelper();
	
	/// <summary>
	/// These are in local space when m_bGameObjectChildren is true, otherwise in world space.
	/// </summary>
	public Vector3[] points = new Vector3[0];
	
	#endregion

	
	[HideInInspector]
	[SerializeField]
	bool m_bGameObjectChildren = true;
	
	[System.Serializable]
	public class EditorHelper
	{
		public bool DisplayLinkToFather = true;
		public bool	DisplayOnlyWhenSelectedLinkToFather = true;
		public Color LinkToFatherColor = new Color(0,1,0,1);
		
		public bool DisplayLinks = true;
		public bool	DisplayOnlyWhenSelectedLinks = true;
		public Color LinkColor = new Color(0,0,1,1);
		
		public bool DisplayPointIndexes = true;
		public bool DisplayOnlyWhenSelectedPointIndexes = true;
		
		public bool DisplayPointsAsSphere = true;
		public bool DisplayOnlyWhenSelectedPointsAsSphere = true;
		public float SphereSize = 2;
		public Color SphereColor = new Color(1,0,0,1);
		
		
		
		public int selectedIndex = -1;
	}

	
	
	/// <summary>
	/// MultiplyPoint3x4 is enough because the transform matrices are affine, with no projective
	/// row.
	/// </summary>
	void TransformPointsToGameObjectCoordinate()
	{
		Matrix4x4 mtx = transform.worldToLocalMatrix;
		
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = mtx.MultiplyPoint3x4(points[i]);
		}
	}
	
	void TransformPointsToAbsoluteCoordinate()
	{
		
		Matrix4x4 mtx = transform.localToWorldMatrix;
		
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = mtx.MultiplyPoint3x4(points[i]);
		}
	}
	
		


	
	
	/// <summary>
	/// Draws only the elements whose "only when selected" flag is off; OnDrawGizmosSelected handles
	/// the rest.
	/// </summary>
	void OnDrawGizmos()
	{
		if (points.Length <= 0) return;

		Vector3 lastpos = transform.position;
		
		if (m_bGameObjectChildren)
		{
			// In local mode, points are drawn through the object's matrix, so the object's origin
			// becomes Vector3.zero for the links to the father.
			Gizmos.matrix = transform.localToWorldMatrix;
			lastpos = Vector3.zero;
		}
		
		if (editorHelper.DisplayLinkToFather && !editorHelper.DisplayOnlyWhenSelectedLinkToFather)
		{
			Gizmos.color = editorHelper.LinkToFatherColor;
			
			foreach (Vector3 p in points)
			{
				Gizmos.DrawLine(p, lastpos);
			}
		}	
		
		if (editorHelper.DisplayLinks && !editorHelper.DisplayOnlyWhenSelectedLinks && points.Length > 1)
		{
			Gizmos.color = editorHelper.LinkColor;
			
			// Each point is joined to the one before it, so n points give n − 1 segments.
			Vector3 wp = points[0];
			for (int i = 1; i < points.Length; i++)
			{
				Gizmos.DrawLine(wp, points[i]);
				wp = points[i];
			}
		}
		
		
		if (editorHelper.DisplayPointsAsSphere && !editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
		{
			Gizmos.color = editorHelper.SphereColor;
			foreach (Vector3 p in points)
			{
				Gizmos.DrawWireSphere(p, editorHelper.SphereSize);
			}
		}
	}
	
	/// <summary>
	/// This mirrors OnDrawGizmos for the elements flagged to appear only while the object is
	/// selected.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		if (points.Length <= 0) return;

		Vector3 lastpos = transform.position;
		if (m_bGameObjectChildren)
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			lastpos = Vector3.zero;
		}
		
		
		if (editorHelper.DisplayLinkToFather && editorHelper.DisplayOnlyWhenSelectedLinkToFather)
		{	
			foreach (Vector3 p in points)
			{
				Gizmos.color = editorHelper.LinkToFatherColor;
				Gizmos.DrawLine(p, lastpos);
			}
		}
		
		if (editorHelper.DisplayLinks && editorHelper.DisplayOnlyWhenSelectedLinks && points.Length > 1)
		{
			Gizmos.color = editorHelper.LinkColor;
			Vector3 wp = points[0];
			for (int i = 1; i < points.Length; i++)
			{
				Gizmos.DrawLine(wp, points[i]);
				wp = points[i];
			}
		}
		
		if (editorHelper.DisplayPointsAsSphere && editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
		{		
			Gizmos.color = editorHelper.SphereColor;
			foreach (Vector3 p in points)
			{
				Gizmos.DrawWireSphere(p, editorHelper.SphereSize);
			}
		}
	}
	
	/// <summary>
	/// Enumerates the array directly, yielding each point boxed as an object.
	/// </summary>
	public System.Collections.IEnumerator GetEnumerator()
    {
        return points.GetEnumerator();
    }
}
