// Stand-in for the Unity engine's Camera: keeps its projection settings and computes the engine's screen/viewport/world conversions and rays for real from its transform (a perspective view) and the Screen stand-in's size; renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The view's opening (degrees) and near plane.
		private const float FieldOfView = 60f;
		private const float NearClipPlane = 0.3f;
		private float _farClipPlane = 1000f;
		private float _aspect = -1f;
		// The viewport rectangle, in 0..1 of the target.
		private Rect _rect = new Rect(0f, 0f, 1f, 1f);

		// The enabled cameras of active objects.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Object found in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera camera = found as Camera;
					if (camera != null && camera.enabled && camera.gameObject.activeInHierarchy)
					{
						cameras.Add(camera);
					}
				}
				return cameras.ToArray();
			}
		}

		// The first enabled camera tagged "MainCamera", else the first enabled camera, else null.
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				foreach (Camera camera in cameras)
				{
					if (camera.tag == "MainCamera")
					{
						return camera;
					}
				}
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		public float farClipPlane
		{
			get { return _farClipPlane; }
			set { _farClipPlane = value; }
		}

		// Width over height of the camera's pixel area, unless set.
		public float aspect
		{
			get
			{
				if (_aspect > 0f)
				{
					return _aspect;
				}
				float h = pixelHeight;
				return h > 0f ? pixelWidth / h : 1f;
			}
			set { _aspect = value; }
		}

		public RenderTexture targetTexture { get; set; }

		// The viewport rectangle in pixels of the target (the render texture, else the screen).
		public Rect pixelRect
		{
			get
			{
				float w = TargetWidth();
				float h = TargetHeight();
				float x0 = Clamp01(_rect.xMin), x1 = Clamp01(_rect.xMax);
				float y0 = Clamp01(_rect.yMin), y1 = Clamp01(_rect.yMax);
				return new Rect(x0 * w, y0 * h, Math.Max(0f, x1 - x0) * w, Math.Max(0f, y1 - y0) * h);
			}
		}

		public int pixelWidth
		{
			get { return (int)pixelRect.width; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		// World point -> (x, y) in 0..1 over the camera's viewport, z = distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeightAt(local.z);
			float halfWidth = halfHeight * aspect;
			float vx = halfWidth != 0f ? 0.5f + local.x / (2f * halfWidth) : 0.5f;
			float vy = halfHeight != 0f ? 0.5f + local.y / (2f * halfHeight) : 0.5f;
			return new Vector3(vx, vy, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeightAt(position.z);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreen(WorldToViewportPoint(position));
		}

		// A ray from the near plane through the viewport point (its z is not used).
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
			Vector3 direction = start - transform.position;
			if (direction.sqrMagnitude == 0f)
			{
				direction = transform.rotation * Vector3.forward;
			}
			return new Ray(start, direction);
		}

		// A ray from the near plane through the screen point in pixels (its z is not used).
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewport(position));
		}

		// Half the height of the view at the given distance in front of the camera.
		private float HalfHeightAt(float distance)
		{
			return (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0) * distance;
		}

		private Vector3 ViewportToScreen(Vector3 viewport)
		{
			Rect pixels = pixelRect;
			return new Vector3(pixels.x + viewport.x * pixels.width, pixels.y + viewport.y * pixels.height, viewport.z);
		}

		private Vector3 ScreenToViewport(Vector3 screen)
		{
			Rect pixels = pixelRect;
			float vx = pixels.width != 0f ? (screen.x - pixels.x) / pixels.width : 0f;
			float vy = pixels.height != 0f ? (screen.y - pixels.y) / pixels.height : 0f;
			return new Vector3(vx, vy, screen.z);
		}

		private float TargetWidth()
		{
			return targetTexture != null ? targetTexture.width : Screen.width;
		}

		private float TargetHeight()
		{
			return targetTexture != null ? targetTexture.height : Screen.height;
		}

		private static float Clamp01(float value)
		{
			return value < 0f ? 0f : (value > 1f ? 1f : value);
		}
	}
}
