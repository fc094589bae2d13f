// Stand-in for the spline package (BaseSpline, UniSpline, UniSplineComponent): a Catmull-Rom curve through the appended points, walked by distance, with wrap modes and forward/reverse iterators.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class BaseSpline
{
	public enum SplineWrapMode
	{
		Once,
		Loop,
		PingPong,
		Repeat
	}

	private SplineWrapMode _wrapMode = SplineWrapMode.Once;

	// How an offset beyond either end is brought back onto the spline.
	public SplineWrapMode WrapMode
	{
		get { return _wrapMode; }
		set { _wrapMode = value; }
	}

	// Length of the curve, in the units of its points.
	public abstract float Length { get; }

	// Point and unit tangent at the given distance from the start, distance being in [0, Length].
	internal abstract Vector3 PositionAtDistance(float distance);
	internal abstract Vector3 TangentAtDistance(float distance);

	// An iterator that walks from the start.
	public SplineIterator GetIterator()
	{
		return new SplineIterator(this, false);
	}

	// An iterator that walks from the end back to the start.
	public SplineIterator GetReverseIterator()
	{
		return new SplineIterator(this, true);
	}

	private float WrapDistance(float distance)
	{
		float length = Length;
		if (length <= 0f)
		{
			return 0f;
		}
		switch (_wrapMode)
		{
			case SplineWrapMode.Loop:
			case SplineWrapMode.Repeat:
				distance %= length;
				if (distance < 0f)
				{
					distance += length;
				}
				return distance;
			case SplineWrapMode.PingPong:
				distance %= 2f * length;
				if (distance < 0f)
				{
					distance += 2f * length;
				}
				return distance > length ? 2f * length - distance : distance;
			default:
				return Mathf.Clamp(distance, 0f, length);
		}
	}

	public class SplineIterator
	{
		private readonly BaseSpline _spline;
		private readonly bool _reverse;
		private float _offset;
		private Transform _transform;

		internal SplineIterator(BaseSpline spline, bool reverse)
		{
			_spline = spline;
			_reverse = reverse;
			_offset = 0f;
		}

		// Back to the iterator's first point (the start, or the end for a reverse iterator).
		public void Reset()
		{
			_offset = 0f;
		}

		// Distance walked from the iterator's first point; the spline's wrap mode applies beyond its length.
		public void SetOffset(float distance)
		{
			_offset = distance;
		}

		// Positions and tangents are then given in that transform's space (its local-to-world matrix applied).
		public void SetTransform(Transform transform)
		{
			_transform = transform;
		}

		private float SplineDistance()
		{
			float d = _spline.WrapDistance(_offset);
			return _reverse ? _spline.Length - d : d;
		}

		public Vector3 GetPosition()
		{
			Vector3 p = _spline.PositionAtDistance(SplineDistance());
			if (_transform != null)
			{
				p = _transform.localToWorldMatrix.MultiplyPoint3x4(p);
			}
			return p;
		}

		// Unit direction of travel of this iterator.
		public Vector3 GetTangent()
		{
			Vector3 t = _spline.TangentAtDistance(SplineDistance());
			if (_reverse)
			{
				t = -t;
			}
			if (_transform != null)
			{
				t = _transform.localToWorldMatrix.MultiplyVector(t).normalized;
			}
			return t;
		}
	}
}

[Serializable]
public class UniSpline : BaseSpline
{
	private const int SamplesPerSegment = 32;

	private List<Vector3> _points = new List<Vector3>();
	private bool _built = false;
	// Arc-length table: curve parameter (segment index + local t) and distance from the start at each sample.
	private float[] _sampleParams = new float[0];
	private float[] _sampleDistances = new float[0];

	// Set while the owner draws the spline's gizmos; nothing here depends on it.
	public bool DrawingGizmo { get; set; }

	public UniSpline()
	{
	}

	public void AppendPoint(Vector3 point)
	{
		_points.Add(point);
		_built = false;
	}

	// Measures the curve through the points so that it can be walked by distance.
	public void Build()
	{
		int segments = _points.Count - 1;
		if (segments < 1)
		{
			_sampleParams = new float[] { 0f };
			_sampleDistances = new float[] { 0f };
			_built = true;
			return;
		}
		int count = segments * SamplesPerSegment + 1;
		_sampleParams = new float[count];
		_sampleDistances = new float[count];
		Vector3 previous = Evaluate(0f);
		float total = 0f;
		for (int i = 1; i < count; i++)
		{
			float u = (float)i / SamplesPerSegment;
			Vector3 p = Evaluate(u);
			total += (p - previous).magnitude;
			_sampleParams[i] = u;
			_sampleDistances[i] = total;
			previous = p;
		}
		_built = true;
	}

	private void EnsureBuilt()
	{
		if (!_built)
		{
			Build();
		}
	}

	public override float Length
	{
		get
		{
			EnsureBuilt();
			return _sampleDistances[_sampleDistances.Length - 1];
		}
	}

	internal override Vector3 PositionAtDistance(float distance)
	{
		if (_points.Count == 0)
		{
			return Vector3.zero;
		}
		return Evaluate(ParamAtDistance(distance));
	}

	internal override Vector3 TangentAtDistance(float distance)
	{
		if (_points.Count < 2)
		{
			return Vector3.zero;
		}
		return Derivative(ParamAtDistance(distance)).normalized;
	}

	private float ParamAtDistance(float distance)
	{
		EnsureBuilt();
		int last = _sampleDistances.Length - 1;
		if (last == 0 || distance <= 0f)
		{
			return 0f;
		}
		if (distance >= _sampleDistances[last])
		{
			return _sampleParams[last];
		}
		int lo = 0, hi = last;
		while (hi - lo > 1)
		{
			int mid = (lo + hi) / 2;
			if (_sampleDistances[mid] <= distance)
			{
				lo = mid;
			}
			else
			{
				hi = mid;
			}
		}
		float span = _sampleDistances[hi] - _sampleDistances[lo];
		float f = span > 0f ? (distance - _sampleDistances[lo]) / span : 0f;
		return _sampleParams[lo] + (_sampleParams[hi] - _sampleParams[lo]) * f;
	}

	// The four control points of segment i (from point i to point i + 1); past the ends, the end segment is mirrored.
	private void ControlPoints(int i, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
	{
		p1 = _points[i];
		p2 = _points[i + 1];
		p0 = i > 0 ? _points[i - 1] : 2f * p1 - p2;
		p3 = i + 2 < _points.Count ? _points[i + 2] : 2f * p2 - p1;
	}

	private void Segment(float u, out int i, out float t)
	{
		int segments = _points.Count - 1;
		i = Math.Min((int)Math.Floor(u), segments - 1);
		if (i < 0)
		{
			i = 0;
		}
		t = u - i;
	}

	// Uniform Catmull-Rom: passes through every point.
	private Vector3 Evaluate(float u)
	{
		if (_points.Count == 1)
		{
			return _points[0];
		}
		int i;
		float t;
		Segment(u, out i, out t);
		Vector3 p0, p1, p2, p3;
		ControlPoints(i, out p0, out p1, out p2, out p3);
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (-p0 + 3f * p1 - 3f * p2 + p3) * t3);
	}

	private Vector3 Derivative(float u)
	{
		int i;
		float t;
		Segment(u, out i, out t);
		Vector3 p0, p1, p2, p3;
		ControlPoints(i, out p0, out p1, out p2, out p3);
		return 0.5f * ((p2 - p0) + 2f * (2f * p0 - 5f * p1 + 4f * p2 - p3) * t + 3f * (-p0 + 3f * p1 - 3f * p2 + p3) * t * t);
	}
}

// The component that carries a path's spline.
public class UniSplineComponent : MonoBehaviour
{
	private UniSpline _spline = new UniSpline();

	public UniSpline Spline
	{
		get { return _spline; }
	}
}
