// Stand-in for the Unity engine: simple physics. Every collider is an axis-aligned box (center and
// size scaled by the transform, rotation ignored); triggers, raycasts and CharacterController.Move
// work on those boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public bool isTrigger;
		public bool enabled = true;

		internal Vector3 min => Corner(-0.5f);
		internal Vector3 max => Corner(0.5f);
		Vector3 Corner(float side)
		{
			Vector3 s = transform.lossyScale, c = transform.position + Vector3.Scale(center, s);
			return c + side * new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z));
		}
	}

	public class MeshCollider : Collider { }

	[Flags]
	public enum CollisionFlags { None = 0, CollidedBelow = 4 }

	public class CharacterController : Collider
	{
		// Moves, then rests on the highest top of a solid collider whose top was below the
		// controller's centre and that its bottom has now reached, within that collider's XZ extent.
		public CollisionFlags Move(Vector3 motion)
		{
			float centreBefore = (min.y + max.y) / 2;
			// Only landing is handled: horizontal motion is never blocked and the result is None
			// or CollidedBelow, whereas Unity's controller also stops at walls and ceilings and
			// can report CollidedSides and CollidedAbove.
			transform.position += motion;
			Vector3 lo = min, hi = max, mid = (lo + hi) / 2;
			float? top = null;
			foreach (Collider c in Physics.Colliders())
			{
				if (c == this || c.isTrigger) continue;
				Vector3 cMin = c.min, cMax = c.max;
				if (cMax.y <= centreBefore && lo.y <= cMax.y && mid.x >= cMin.x && mid.x <= cMax.x && mid.z >= cMin.z && mid.z <= cMax.z)
					top = Math.Max(top ?? cMax.y, cMax.y);
			}
			if (top == null) return CollisionFlags.None;
			transform.position += new Vector3(0, top.Value - lo.y, 0);
			return CollisionFlags.CollidedBelow;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		internal static List<Collider> Colliders() =>
			Engine.SceneObjects(true).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = default;
			Vector3 d = direction.normalized;
			float best = distance;
			foreach (Collider c in Colliders())
			{
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 lo = c.min, hi = c.max;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = Get(origin, i), v = Get(d, i), a = Get(lo, i), b = Get(hi, i);
					if (Math.Abs(v) < 1e-9f) { miss = o < a || o > b; continue; }
					float t1 = (a - o) / v, t2 = (b - o) / v;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > near) { near = t1; axis = i; }
					far = Math.Min(far, t2);
					miss = near > far;
				}
				if (miss || axis < 0 || near < 0 || near > best) continue;
				best = near;
				var n = new Vector3();
				float sign = -Math.Sign(Get(d, axis));
				if (axis == 0) n.x = sign; else if (axis == 1) n.y = sign; else n.z = sign;
				hit = new RaycastHit { point = origin + d * near, normal = n, distance = near, collider = c };
			}
			return hit.collider != null;
		}

		static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

		static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) =>
			amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;

		// Each fixed step: OnTriggerEnter / Stay / Exit for overlapping pairs where one is a trigger.
		internal static void Triggers()
		{
			List<Collider> all = Colliders();
			Vector3[] lo = all.Select(c => c.min).ToArray(), hi = all.Select(c => c.max).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// Any overlap with a trigger counts here, whereas Unity sends trigger messages
					// only when at least one of the two objects has a Rigidbody or a
					// CharacterController.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(lo[i], hi[i], lo[j], hi[j]))
						now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			foreach (var p in now) Notify(p, Engine.contacts.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in Engine.contacts.ToList())
				if (!now.Contains(p) && p.Item1 && p.Item2 && all.Contains(p.Item1) && all.Contains(p.Item2)) Notify(p, "OnTriggerExit");
			Engine.contacts.Clear();
			Engine.contacts.UnionWith(now);
		}

		static void Notify((Collider a, Collider b) p, string message)
		{
			Engine.Message(p.a.gameObject, message, p.b);
			Engine.Message(p.b.gameObject, message, p.a);
		}
	}
}
