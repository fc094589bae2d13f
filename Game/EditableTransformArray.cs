/*
 * A component that holds an editable list of position, rotation and scale entries and draws them
 * as editor gizmos. Entries live either in the object's local space or in world space; switching
 * GameObjectChildren converts positions through the object's matrix and rotations through its
 * rotation. Scale values are not changed by the conversion. When unselected it draws wire spheres
 * at the positions; when selected it draws cubes posed by each entry's full transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditableTransformArray : MonoBehaviour , System.Collections.IEnumerable
{
	#region Public Properties 

	public int Count
	{
		get { return transforms.Length; }
	}
	
	/// <summary>
	/// Entries are class instances, so the getter returns a shared reference that callers can edit
	/// in place. Out-of-range writes are ignored.
	/// </summary>
	public CustomTransform this[int i]
	{
		get
		{
			return transforms[i];
		}
		set
		{
			if (i >= 0 && i < transforms.Length)
			{
				transforms[i] = value;
			}
		}
	}
	
	/// <summary>
	/// The conversion runs only on an actual change of mode, which keeps entries from being
	/// converted twice.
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
	
	public CustomTransform[] transforms = new CustomTransform[0];
	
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
	
	[System.Serializable]
	public class CustomTransform
	{
		public Vector3 position = Vector3.zero;
		public Vector3 scale = Vector3.one;
		public Vector3 rotation = Vector3.zero;
	}
	
	
	void TransformPointsToGameObjectCoordinate()
	{
		Matrix4x4 mtx = transform.worldToLocalMatrix;
		// The inverse rotation is applied on the left, expressing each world rotation relative to
		// the object.
		Quaternion qtn = Quaternion.Inverse(transform.rotation);
		for (int i = 0; i < transforms.Length; i++)
		{
			transforms[i].position = mtx.MultiplyPoint3x4(transforms[i].position);
			// Going through a quaternion returns eulerAngles in the 0–360 range, so an angle such
			// as -90 is stored back as 270.
			transforms[i].rotation = (qtn * Quaternion.Euler(transforms[i].rotation)).eulerAngles;
		}
	}
	
	void TransformPointsToAbsoluteCoordinate()
	{
		
		Matrix4x4 mtx = transform.localToWorldMatrix;
		Quaternion qtn = transform.rotation;
		
		for (int i = 0; i < transforms.Length; i++)
		{
			transforms[i].position = mtx.MultiplyPoint3x4(transforms[i].position);
			transforms[i].rotation = (qtn * Quaternion.Euler(transforms[i].rotation)).eulerAngles;
		}
	}
	
	/// <summary>
	/// Draws the elements whose "only when selected" flag is off; the selected callback draws the
	/// others.
	/// </summary>
	void OnDrawGizmos()
	{
		
		if (transforms.Length <= 0) return;
				
		Vector3 lastpos = transform.position;

		if (m_bGameObjectChildren)
		{
			// In local mode, entries are drawn through the object's matrix, and the object's
			// origin is Vector3.zero.
			Gizmos.matrix = transform.localToWorldMatrix;
			lastpos = Vector3.zero;
		}
		
		if (editorHelper.DisplayLinkToFather && !editorHelper.DisplayOnlyWhenSelectedLinkToFather)
		{
			Gizmos.color = editorHelper.LinkToFatherColor;
			foreach (CustomTransform point in transforms)
			{
				Gizmos.DrawLine(point.position, lastpos);
			}
		}
		
		
		
		if (editorHelper.DisplayLinks && !editorHelper.DisplayOnlyWhenSelectedLinks && transforms.Length > 1)
		{
			Gizmos.color = editorHelper.LinkColor;
			// The polyline joins consecutive entry positions in array order.
			CustomTransform lastTransform = transforms[0];
			for (int i = 1; i < transforms.Length; i++)
			{
				Gizmos.DrawLine(lastTransform.position, transforms[i].position);
				lastTransform = transforms [i];
			}
		}
		
		if (editorHelper.DisplayPointsAsSphere && !editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
		{
			Gizmos.color = editorHelper.SphereColor;
			foreach (CustomTransform point in transforms)
			{
				Gizmos.DrawWireSphere(point.position, editorHelper.SphereSize);
			}
		}
	}
	
	void OnDrawGizmosSelected()
	{
		if (transforms.Length <= 0) return;
		
		Vector3 lastpos = transform.position;
		if (m_bGameObjectChildren)
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			lastpos = Vector3.zero;
		}
		
		if (editorHelper.DisplayLinkToFather && editorHelper.DisplayOnlyWhenSelectedLinkToFather)
		{
			foreach (CustomTransform point in transforms)
			{
				Gizmos.color = editorHelper.LinkToFatherColor;
				Gizmos.DrawLine(point.position, lastpos);
			}
		}
		
		
		if (editorHelper.DisplayLinks && editorHelper.DisplayOnlyWhenSelectedLinks && transforms.Length > 1)
		{
			Gizmos.color = editorHelper.LinkColor;
			CustomTransform lastTransform = transforms[0];
			
			for (int i = 1; i < transforms.Length; i++)
			{
				Gizmos.DrawLine(lastTransform.position, transforms[i].position);
				lastTransform = transforms [i];
			}
		}
		
		if (editorHelper.DisplayPointsAsSphere && editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
		{
			Gizmos.color = editorHelper.SphereColor;
			foreach (CustomTransform point in transforms)
			{
				// The matrix is saved and restored around each cube, so each entry's transform
				// applies on top of the object's matrix alone, not on top of the previous cube's.
				Matrix4x4 res = Gizmos.matrix;
				Gizmos.matrix *= Matrix4x4.TRS (point.position, Quaternion.Euler(point.rotation), point.scale);
				
				// A unit cube at the origin under the combined matrix appears at the entry's
				// position, rotation and scale.
				Gizmos.DrawCube(Vector3.zero, Vector3.one);
				
				Gizmos.matrix = res;
			}
		}
	}
	
	public System.Collections.IEnumerator GetEnumerator()
    {
        return transforms.GetEnumerator();
    }
}
