// Stand-in for the trigger part of Unity's physics: once per fixed step, after FixedUpdate, a trigger collider whose world
// bounds begin, go on or stop overlapping another active collider's raises OnTriggerEnter, OnTriggerStay or
// OnTriggerExit on both objects and on their attached Rigidbody's objects. Colliders of one body never meet. Ray casts
// (Physics.Raycast*) meet the same bounds. No other physics: nothing collides or falls.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Triggers
	{
		private static HashSet<(Collider trigger, Collider other)> _touching = new HashSet<(Collider, Collider)>();
		private static List<(Collider collider, Bounds bounds)> _castLive;
		private static int _castFrame;
		private static float _castFixedTime;

		internal static void Step()
		{
			var live = Live();

			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
			{
				var trigger = live[i].collider;
				if (!trigger.isTrigger)
				{
					continue;
				}
				for (int j = 0; j < live.Count; j++)
				{
					var other = live[j].collider;
					// Two triggers meet once.
					if (i == j || (other.isTrigger && j < i) || SameBody(trigger, other) || !Overlap(live[i].bounds, live[j].bounds))
					{
						continue;
					}
					now.Add((trigger, other));
				}
			}

			var before = _touching;
			_touching = now;
			foreach (var pair in now)
			{
				Raise(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			}
			foreach (var pair in before)
			{
				// A pair that ends because a collider was destroyed, disabled or deactivated says nothing.
				if (!now.Contains(pair) && IsLive(pair.trigger) && IsLive(pair.other))
				{
					Raise(pair, "OnTriggerExit");
				}
			}
		}

		// Active, enabled colliders that have world bounds, with those bounds.
		internal static List<(Collider collider, Bounds bounds)> Live()
		{
			var live = new List<(Collider collider, Bounds bounds)>();
			foreach (var go in Engine.Objects.ToArray())
			{
				if (go._destroyed || go._isAsset || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (var c in go._components)
				{
					if (c is Collider collider && collider.enabled && !c._destroyed && TryGetBounds(collider, out var bounds))
					{
						live.Add((collider, bounds));
					}
				}
			}
			return live;
		}

		// The colliders a ray meets within maxDistance (their world bounds, as the triggers see them), nearest first.
		internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			var hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1E-12f)
			{
				return hits;
			}
			var dir = direction.normalized;
			// The bounds are taken once a frame and a fixed step, as the triggers take them.
			if (_castFrame != Time.frameCount || _castFixedTime != Time.fixedTime || _castLive == null)
			{
				_castLive = Live();
				_castFrame = Time.frameCount;
				_castFixedTime = Time.fixedTime;
			}
			foreach (var (collider, bounds) in _castLive)
			{
				if (collider._destroyed)
				{
					continue;
				}
				if ((collider.isTrigger && query == QueryTriggerInteraction.Ignore) || (layerMask & (1 << collider._gameObject.layer)) == 0)
				{
					continue;
				}
				if (RayEnters(bounds, origin, dir, out float distance) && distance <= maxDistance)
				{
					var point = origin + dir * distance;
					hits.Add(new RaycastHit { collider = collider, distance = distance, point = point, normal = -dir });
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		// Where a ray from outside the box first enters it (slab test); as in Unity, a ray that starts inside meets nothing.
		private static bool RayEnters(Bounds b, Vector3 origin, Vector3 dir, out float distance)
		{
			distance = 0f;
			if (b.Contains(origin))
			{
				return false;
			}
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = dir[i], min = b.min[i], max = b.max[i];
				if (Mathf.Abs(d) < 1E-9f)
				{
					if (o < min || o > max)
					{
						return false;
					}
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || near < 0f)
			{
				return false;
			}
			distance = near;
			return true;
		}

		private static bool IsLive(Collider c) => !c._destroyed && c.enabled && c._gameObject.activeInHierarchy;

		private static bool SameBody(Collider a, Collider b)
		{
			if (a._gameObject == b._gameObject)
			{
				return true;
			}
			var body = a.attachedRigidbody;
			return body != null && body == b.attachedRigidbody;
		}

		private static void Raise((Collider trigger, Collider other) pair, string message)
		{
			Send(pair.trigger, message, pair.other);
			Send(pair.other, message, pair.trigger);
		}

		private static void Send(Collider self, string message, Collider other)
		{
			if (self._destroyed)
			{
				return;
			}
			var go = self._gameObject;
			var body = self.attachedRigidbody;
			Engine.SendMessage(go, message, other);
			if (body != null && body._gameObject != go && !body._destroyed)
			{
				Engine.SendMessage(body._gameObject, message, other);
			}
		}

		private static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}

		// World axis-aligned bounds of the shapes that have one; other colliders (a wheel, a bare Collider) meet nothing.
		private static bool TryGetBounds(Collider c, out Bounds bounds)
		{
			var t = c.transform;
			switch (c)
			{
				case BoxCollider box:
					Vector3 half = box.size * 0.5f;
					Vector3 x = t.TransformVector(new Vector3(half.x, 0f, 0f));
					Vector3 y = t.TransformVector(new Vector3(0f, half.y, 0f));
					Vector3 z = t.TransformVector(new Vector3(0f, 0f, half.z));
					bounds = new Bounds(t.TransformPoint(box.center), Vector3.zero);
					bounds.extents = new Vector3(
						Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
						Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
						Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
					return true;
				case SphereCollider sphere:
					Vector3 scale = t.lossyScale;
					float r = sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
					bounds = new Bounds(t.TransformPoint(sphere.center), Vector3.one * (2f * r));
					return true;
				default:
					bounds = default;
					return false;
			}
		}
	}
}
