// Stand-in for the Unity engine's Collider, BoxCollider and SphereCollider: shapes placed by their object's transform, with world bounds and ray tests computed for real (used by the Physics stand-in); nothing is simulated.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool isTrigger { get; set; }

		// The world-space box around the shape; a collider without a shape is a point at its object.
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		// Casts the ray against this collider alone; a ray that starts inside the shape does not hit it.
		internal bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!IntersectRay(ray, out distance, out normal) || distance > maxDistance)
			{
				return false;
			}
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.normal = normal;
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}

		internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		// The world box around the given local-space box, through the transform.
		internal Bounds WorldBounds(Vector3 localCenter, Vector3 localSize)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 half = localSize * 0.5f;
			Vector3 lo = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			Vector3 hi = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = localCenter + new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
				Vector3 w = m.MultiplyPoint3x4(corner);
				lo = new Vector3(Math.Min(lo.x, w.x), Math.Min(lo.y, w.y), Math.Min(lo.z, w.z));
				hi = new Vector3(Math.Max(hi.x, w.x), Math.Max(hi.y, w.y), Math.Max(hi.z, w.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 _center = Vector3.zero;
		private Vector3 _size = Vector3.one;

		public Vector3 center
		{
			get { return _center; }
			set { _center = value; }
		}

		public Vector3 size
		{
			get { return _size; }
			set { _size = value; }
		}

		public override Bounds bounds
		{
			get { return WorldBounds(_center, _size); }
		}

		// Slab test in the box's own space; distances stay world distances because the mapping is affine.
		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 lo = _center - _size * 0.5f;
			Vector3 hi = _center + _size * 0.5f;
			float[] os = { o.x, o.y, o.z };
			float[] ds = { d.x, d.y, d.z };
			float[] los = { lo.x, lo.y, lo.z };
			float[] his = { hi.x, hi.y, hi.z };
			float tEnter = float.NegativeInfinity;
			float tExit = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (float.IsNaN(os[i]) || float.IsNaN(ds[i]))
				{
					return false;
				}
				if (Math.Abs(ds[i]) < 1e-12f)
				{
					if (os[i] < los[i] || os[i] > his[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (los[i] - os[i]) / ds[i];
				float t2 = (his[i] - os[i]) / ds[i];
				float sign = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					sign = 1f;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					enterAxis = i;
					enterSign = sign;
				}
				tExit = Math.Min(tExit, t2);
			}
			if (enterAxis < 0 || tExit < tEnter || tEnter < 0f)
			{
				return false;
			}
			distance = tEnter;
			Vector3 localNormal = new Vector3(enterAxis == 0 ? enterSign : 0f, enterAxis == 1 ? enterSign : 0f, enterAxis == 2 ? enterSign : 0f);
			normal = (transform.rotation * localNormal).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		private float _radius = 0.5f;

		public float radius
		{
			get { return _radius; }
			set { _radius = value; }
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius();
				return new Bounds(transform.position, new Vector3(2f * r, 2f * r, 2f * r));
			}
		}

		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = transform.position;
			float r = WorldRadius();
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = oc.sqrMagnitude - r * r;
			if (cc <= 0f)
			{
				return false;
			}
			float disc = b * b - cc;
			if (disc < 0f)
			{
				return false;
			}
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f)
			{
				return false;
			}
			distance = t;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}

		// The radius grows with the largest scale of the object, as the engine does.
		private float WorldRadius()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			float sx = m.MultiplyVector(new Vector3(1f, 0f, 0f)).magnitude;
			float sy = m.MultiplyVector(new Vector3(0f, 1f, 0f)).magnitude;
			float sz = m.MultiplyVector(new Vector3(0f, 0f, 1f)).magnitude;
			return Math.Abs(_radius) * Math.Max(sx, Math.Max(sy, sz));
		}
	}
}
