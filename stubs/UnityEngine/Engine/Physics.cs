// Stand-in for the Unity engine's Physics: ray casts against the enabled colliders of active objects (box and sphere shapes placed by their transforms), filtered by layer mask; the triggers' contacts at each physics step (OnTriggerEnter, OnTriggerExit); no body is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		// Every layer: the mask when a caller gives none.
		private const int DefaultRaycastLayers = ~0;

		// The nearest hit along the ray.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in CastAll(ray, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		// Every collider the ray passes into, in no particular order (the engine does not sort them either).
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(ray, maxDistance, layerMask).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		private static List<RaycastHit> CastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (ray.direction.sqrMagnitude == 0f)
			{
				return hits;
			}
			foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider collider = found as Collider;
				if (collider == null || !collider.enabled)
				{
					continue;
				}
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				RaycastHit hit;
				if (collider.Raycast(ray, out hit, maxDistance))
				{
					hits.Add(hit);
				}
			}
			return hits;
		}

		// The trigger and collider pairs in contact at the last physics step.
		private static HashSet<KeyValuePair<Collider, Collider>> _contacts = new HashSet<KeyValuePair<Collider, Collider>>();

		// The physics step, after FixedUpdate: an enabled trigger of an active object that comes to overlap an enabled collider
		// sends both objects OnTriggerEnter (the other collider), and OnTriggerExit when they move apart.
		internal static void Step()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (((Collider)found).enabled)
				{
					colliders.Add((Collider)found);
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider trigger in colliders)
			{
				if (!trigger.isTrigger)
				{
					continue;
				}
				foreach (Collider other in colliders)
				{
					if (other.gameObject != trigger.gameObject && Overlap(trigger, other.bounds))
					{
						contacts.Add(new KeyValuePair<Collider, Collider>(trigger, other));
					}
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> last = _contacts;
			_contacts = contacts;
			foreach (KeyValuePair<Collider, Collider> pair in contacts)
			{
				if (!last.Contains(pair))
				{
					Send(pair, "OnTriggerEnter");
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in last)
			{
				if (!contacts.Contains(pair) && colliders.Contains(pair.Key) && colliders.Contains(pair.Value))
				{
					Send(pair, "OnTriggerExit");
				}
			}
		}

		internal static void Clear()
		{
			_contacts.Clear();
		}

		private static bool Overlap(Collider trigger, Bounds box)
		{
			Bounds shape = trigger.bounds;
			Vector3 c = shape.center;
			Vector3 closest = new Vector3(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y), Mathf.Clamp(c.z, box.min.z, box.max.z));
			if (trigger is SphereCollider)
			{
				return (closest - c).magnitude <= shape.extents.x;
			}
			return shape.Contains(closest);
		}

		private static void Send(KeyValuePair<Collider, Collider> pair, string message)
		{
			pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
			pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
		}
	}
}
