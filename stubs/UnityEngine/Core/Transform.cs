// Stand-in for the Unity engine's Transform: local position, rotation and scale, the parent/children hierarchy, and the world values computed through it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		// ---- hierarchy ----

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParentKeepingWorld(value); }
		}

		void SetParentKeepingWorld(Transform value)
		{
			if (IsNull(value))
			{
				value = null;
			}
			if (ReferenceEquals(value, m_Parent) || m_Destroyed)
			{
				return;
			}
			if (value != null && (ReferenceEquals(value, this) || value.IsUnder(this)))
			{
				Debug.LogError("parent: " + value.name + " is " + name + " or lies under it");
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = ScaleProduct();
			if (m_Parent != null)
			{
				m_Parent.RemoveChild(this);
			}
			else
			{
				EngineWorld.RemoveRoot(m_GameObject);
			}
			m_Parent = value;
			if (value != null)
			{
				value.m_Children.Add(this);
			}
			else if (!m_GameObject.m_Building)
			{
				EngineWorld.s_Roots.Add(m_GameObject);
			}
			position = worldPosition;
			rotation = worldRotation;
			Vector3 parentScale = m_Parent != null ? m_Parent.ScaleProduct() : Vector3.one;
			m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			EngineWorld.UpdateActive(m_GameObject);
		}

		internal bool IsUnder(Transform ancestor)
		{
			for (Transform t = m_Parent; t != null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, ancestor))
				{
					return true;
				}
			}
			return false;
		}

		internal void RemoveChild(Transform child)
		{
			for (int i = 0; i < m_Children.Count; i++)
			{
				if (ReferenceEquals(m_Children[i], child))
				{
					m_Children.RemoveAt(i);
					return;
				}
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public int GetChildCount()
		{
			return m_Children.Count;
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new UnityException("GetChild: " + name + " has no child " + index);
			}
			return m_Children[index];
		}

		// A direct child by name, or a path of names ("a/b/c"); inactive ones too.
		public Transform Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		// Unparents every child (each keeps its world pose).
		public void DetachChildren()
		{
			foreach (Transform child in m_Children.ToArray())
			{
				child.parent = null;
			}
		}

		// The children, by index as they are when reached.
		public IEnumerator GetEnumerator()
		{
			return new ChildEnumerator(this);
		}

		sealed class ChildEnumerator : IEnumerator
		{
			readonly Transform m_Outer;
			int m_Index = -1;

			internal ChildEnumerator(Transform outer)
			{
				m_Outer = outer;
			}

			public object Current
			{
				get { return m_Outer.m_Children[m_Index]; }
			}

			public bool MoveNext()
			{
				m_Index++;
				return m_Index < m_Outer.m_Children.Count;
			}

			public void Reset()
			{
				m_Index = -1;
			}
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value, Vector3.up); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = FromToRotation(Vector3.up, value); }
		}

		// The product of the scales up the hierarchy (the world scale, leaving rotation aside).
		Vector3 ScaleProduct()
		{
			Vector3 s = m_LocalScale;
			for (Transform t = m_Parent; t != null; t = t.m_Parent)
			{
				s = new Vector3(s.x * t.m_LocalScale.x, s.y * t.m_LocalScale.y, s.z * t.m_LocalScale.z);
			}
			return s;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		// ---- conversions ----

		// A point in this transform's space to world space (scale, rotate, move, then the same for each parent).
		public Vector3 TransformPoint(Vector3 localPoint)
		{
			Vector3 p = new Vector3(localPoint.x * m_LocalScale.x, localPoint.y * m_LocalScale.y, localPoint.z * m_LocalScale.z);
			p = m_LocalRotation * p + m_LocalPosition;
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 worldPoint)
		{
			Vector3 p = m_Parent == null ? worldPoint : m_Parent.InverseTransformPoint(worldPoint);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Divide(p.x, m_LocalScale.x), Divide(p.y, m_LocalScale.y), Divide(p.z, m_LocalScale.z));
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		// ---- turning ----

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		// Turns the forward axis towards the point (nothing happens when the point is here).
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f)
			{
				return;
			}
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// Turns by these euler angles (degrees) about the local axes.
		public void Rotate(Vector3 eulerAngles)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		// The smallest rotation taking one direction onto another.
		static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			Vector3 a = from.normalized;
			Vector3 b = to.normalized;
			if (b.sqrMagnitude < 1e-12f)
			{
				return Quaternion.identity;
			}
			float dot = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
			Vector3 axis = Vector3.Cross(a, b);
			if (axis.sqrMagnitude < 1e-12f)
			{
				if (dot > 0f)
				{
					return Quaternion.identity;
				}
				// opposite: half a turn about any axis square to 'from'
				axis = Vector3.Cross(a, Vector3.right);
				if (axis.sqrMagnitude < 1e-12f)
				{
					axis = Vector3.Cross(a, Vector3.up);
				}
			}
			return Quaternion.AngleAxis((float)(Math.Acos(dot) * 180.0 / Math.PI), axis.normalized);
		}
	}
}
