// Stand-in for the Unity engine's Rect: an axis-aligned 2D rectangle given by position and size.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		private float _xMin;
		private float _yMin;
		private float _width;
		private float _height;

		public Rect(float left, float top, float width, float height)
		{
			_xMin = left;
			_yMin = top;
			_width = width;
			_height = height;
		}

		public float x { get { return _xMin; } set { _xMin = value; } }
		public float y { get { return _yMin; } set { _yMin = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }

		public float xMin { get { return _xMin; } }
		public float yMin { get { return _yMin; } }
		public float xMax { get { return _xMin + _width; } }
		public float yMax { get { return _yMin + _height; } }

		// The min edges are inside, the max edges are not.
		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}
	}
}
