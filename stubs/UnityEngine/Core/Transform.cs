// Stand-in for the Unity engine's Transform: local position, rotation and scale, the parent/children hierarchy, and the world values computed through it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each transform's local position, rotation and scale and computes its world values by
	/// walking up _parent, applying each ancestor's scale, rotation and offset in turn. The parent
	/// setter moves the transform from its old parent's _children (or from EngineWorld's roots) to
	/// the new parent's list (or back to the roots, unless its object is still being built). It
	/// then rewrites the local values so that the world pose stays the same.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 _localPosition = Vector3.zero;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform()
		{
		}

		// ---- hierarchy ----

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return _parent; }
			set { SetParentKeepingWorld(value); }
		}

		void SetParentKeepingWorld(Transform value)
		{
			if (IsNull(value))
			{
				value = null;
			}
			if (ReferenceEquals(value, _parent) || _destroyed)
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
			if (_parent != null)
			{
				_parent.RemoveChild(this);
			}
			else
			{
				EngineWorld.RemoveRoot(_gameObject);
			}
			_parent = value;
			if (value != null)
			{
				value._children.Add(this);
			}
			else if (!_gameObject._building)
			{
				EngineWorld._roots.Add(_gameObject);
			}
			position = worldPosition;
			rotation = worldRotation;
			Vector3 parentScale = _parent != null ? _parent.ScaleProduct() : Vector3.one;
			_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			EngineWorld.UpdateActive(_gameObject);
		}

		internal bool IsUnder(Transform ancestor)
		{
			for (Transform t = _parent; t != null; t = t._parent)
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
			for (int i = 0; i < _children.Count; i++)
			{
				if (ReferenceEquals(_children[i], child))
				{
					_children.RemoveAt(i);
					return;
				}
			}
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public int GetChildCount()
		{
			return _children.Count;
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= _children.Count)
			{
				throw new UnityException("GetChild: " + name + " has no child " + index);
			}
			return _children[index];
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
				foreach (Transform child in current._children)
				{
					if (child._gameObject._name == part)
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
			foreach (Transform child in _children.ToArray())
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
			readonly Transform _outer;
			int _index = -1;

			internal ChildEnumerator(Transform outer)
			{
				_outer = outer;
			}

			public object Current
			{
				get { return _outer._children[_index]; }
			}

			public bool MoveNext()
			{
				_index++;
				return _index < _outer._children.Count;
			}

			public void Reset()
			{
				_index = -1;
			}
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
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
			Vector3 s = _localScale;
			for (Transform t = _parent; t != null; t = t._parent)
			{
				s = new Vector3(s.x * t._localScale.x, s.y * t._localScale.y, s.z * t._localScale.z);
			}
			return s;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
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
			Vector3 p = new Vector3(localPoint.x * _localScale.x, localPoint.y * _localScale.y, localPoint.z * _localScale.z);
			p = _localRotation * p + _localPosition;
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 worldPoint)
		{
			Vector3 p = _parent == null ? worldPoint : _parent.InverseTransformPoint(worldPoint);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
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
			_localRotation = _localRotation * Quaternion.Euler(eulerAngles);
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
