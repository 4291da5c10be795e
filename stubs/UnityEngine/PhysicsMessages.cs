// Stand-in for the Unity engine's trigger and collision messages. Nothing is simulated: the game
// moves its objects itself, and at each physics step (after the scripts' FixedUpdate) the pairs of
// enabled colliders of active objects that touch are found where the objects now stand. A pair gets
//   OnTriggerEnter/Stay/Exit(Collider)    when one of the two is a trigger and either has a Rigidbody
//                                         (kinematic or not),
//   OnCollisionEnter/Stay/Exit(Collision) when neither is a trigger and either has a Rigidbody that
//                                         is not kinematic,
// Enter the step it starts, Stay each step after, Exit the step it ends. A collider's Rigidbody is
// the nearest in its object and parents; the colliders of one Rigidbody do not meet. The messages go
// to the scripts, enabled or not, of the collider's object and of its Rigidbody's object. As in the
// engine, a pair that ends because a collider was disabled, deactivated or destroyed gets no Exit;
// it enters again once both are back. Every layer meets every layer. Spheres and capsules are tested
// by their shape, boxes as turned boxes, mesh colliders as the turned box of their mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsMessages
	{
		// Two touching colliders, the one made first as mFirst.
		class Contact
		{
			public Collider mFirst;
			public Collider mSecond;
			public Rigidbody mFirstBody;
			public Rigidbody mSecondBody;
			public bool mTrigger;
		}

		// A collider as the step sees it: its world box, its Rigidbody, and its shape, either a
		// segment with a radius around it (sphere, capsule) or a turned box.
		class Volume
		{
			public Collider mCollider;
			public Rigidbody mBody;
			public Bounds mBounds;
			public bool mRound;
			public Vector3 mStart;
			public Vector3 mEnd;
			public float mRadius;
			public Collider.Box mBox;
		}

		// The pairs of the last step, by the instance ids of their colliders.
		static Dictionary<long, Contact> sContacts = new Dictionary<long, Contact>();

		internal static void Step()
		{
			List<Volume> volumes = new List<Volume>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Volume volume = MakeVolume((Collider)o);
				if (volume != null)
				{
					volumes.Add(volume);
				}
			}

			// Sorted along x, each collider is compared only with those whose boxes reach into its
			// x range.
			volumes.Sort((a, b) => a.mBounds.min.x.CompareTo(b.mBounds.min.x));
			Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
			for (int i = 0; i < volumes.Count; i++)
			{
				Volume a = volumes[i];
				Vector3 aMax = a.mBounds.max;
				Vector3 aMin = a.mBounds.min;
				for (int j = i + 1; j < volumes.Count && volumes[j].mBounds.min.x <= aMax.x; j++)
				{
					Volume b = volumes[j];
					Vector3 bMin = b.mBounds.min;
					Vector3 bMax = b.mBounds.max;
					bool trigger;
					if (bMin.y > aMax.y || bMax.y < aMin.y || bMin.z > aMax.z || bMax.z < aMin.z || !Meet(a, b, out trigger) || !Touch(a, b))
					{
						continue;
					}
					Volume first = (a.mCollider.GetInstanceID() < b.mCollider.GetInstanceID()) ? a : b;
					Volume second = (first == a) ? b : a;
					contacts[Key(first.mCollider, second.mCollider)] = new Contact { mFirst = first.mCollider, mSecond = second.mCollider, mFirstBody = first.mBody, mSecondBody = second.mBody, mTrigger = trigger };
				}
			}

			Dictionary<long, Contact> previous = sContacts;
			sContacts = contacts;
			foreach (Contact contact in previous.Values)
			{
				Contact now;
				bool kept = contacts.TryGetValue(Key(contact.mFirst, contact.mSecond), out now) && now.mTrigger == contact.mTrigger;
				if (!kept && InWorld(contact.mFirst) && InWorld(contact.mSecond))
				{
					Notify(contact, "Exit");
				}
			}
			foreach (Contact contact in contacts.Values)
			{
				Contact before;
				bool kept = previous.TryGetValue(Key(contact.mFirst, contact.mSecond), out before) && before.mTrigger == contact.mTrigger;
				Notify(contact, kept ? "Stay" : "Enter");
			}
		}

		static long Key(Collider first, Collider second)
		{
			return ((long)first.GetInstanceID() << 32) | (uint)second.GetInstanceID();
		}

		// Whether the collider still takes part: not destroyed, enabled, on an active object.
		static bool InWorld(Collider collider)
		{
			return !collider.mDestroyed && collider.enabled && collider.mGameObject.IsLive;
		}

		static Volume MakeVolume(Collider collider)
		{
			if (!collider.enabled)
			{
				return null;
			}
			Volume volume = new Volume { mCollider = collider, mBody = AttachedBody(collider) };
			SphereCollider sphere = collider as SphereCollider;
			CapsuleCollider capsule = collider as CapsuleCollider;
			BoxCollider box = collider as BoxCollider;
			MeshCollider mesh = collider as MeshCollider;
			if (sphere != null)
			{
				volume.mRound = true;
				volume.mStart = volume.mEnd = sphere.transform.TransformPoint(sphere.center);
				volume.mRadius = sphere.WorldRadius();
			}
			else if (capsule != null)
			{
				volume.mRound = true;
				volume.mRadius = capsule.Segment(out volume.mStart, out volume.mEnd);
			}
			else if (box != null)
			{
				volume.mBox = box.Shape();
			}
			else if (mesh != null && mesh.sharedMesh != null)
			{
				volume.mBox = mesh.Shape();
			}
			else
			{
				return null;
			}
			volume.mBounds = collider.bounds;
			return volume;
		}

		static Rigidbody AttachedBody(Collider collider)
		{
			for (Transform t = collider.transform; t != null; t = t.mParent)
			{
				Rigidbody body = t.mGameObject.GetComponent<Rigidbody>();
				if (body != null)
				{
					return body;
				}
			}
			return null;
		}

		// The engine's rules for a pair: two colliders without a Rigidbody, or of the same one, never
		// meet; a trigger meets anything with a Rigidbody; two solid colliders meet when one of them
		// is moved by a Rigidbody that is not kinematic.
		static bool Meet(Volume a, Volume b, out bool trigger)
		{
			trigger = a.mCollider.isTrigger || b.mCollider.isTrigger;
			if ((object)a.mBody == (object)b.mBody)
			{
				return false;
			}
			return trigger || (a.mBody != null && !a.mBody.isKinematic) || (b.mBody != null && !b.mBody.isKinematic);
		}

		static bool Touch(Volume a, Volume b)
		{
			if (a.mRound && b.mRound)
			{
				return SegmentDistance(a.mStart, a.mEnd, p => Collider.ClosestPointOnSegment(p, b.mStart, b.mEnd)) <= a.mRadius + b.mRadius;
			}
			if (a.mRound)
			{
				return SegmentDistance(a.mStart, a.mEnd, b.mBox.ClosestPoint) <= a.mRadius;
			}
			if (b.mRound)
			{
				return SegmentDistance(b.mStart, b.mEnd, a.mBox.ClosestPoint) <= b.mRadius;
			}
			return BoxesTouch(a.mBox, b.mBox);
		}

		// The least distance from the segment to a convex shape, given the shape's nearest point to
		// any point. Along the segment that distance has a single valley, so cutting off the worse
		// third of the range again and again closes in on it.
		static float SegmentDistance(Vector3 start, Vector3 end, Func<Vector3, Vector3> closest)
		{
			float low = 0f;
			float high = 1f;
			for (int i = 0; i < 40 && start != end; i++)
			{
				float third = (high - low) / 3f;
				if (Gap(start, end, low + third, closest) <= Gap(start, end, high - third, closest))
				{
					high -= third;
				}
				else
				{
					low += third;
				}
			}
			return Gap(start, end, (low + high) * 0.5f, closest);
		}

		static float Gap(Vector3 start, Vector3 end, float along, Func<Vector3, Vector3> closest)
		{
			Vector3 point = start + (end - start) * along;
			return (closest(point) - point).magnitude;
		}

		// Two turned boxes touch unless one of the 15 separating axes (the faces of each and the
		// crossings of their edges) keeps their shadows apart.
		static bool BoxesTouch(Collider.Box a, Collider.Box b)
		{
			Vector3 offset = b.center - a.center;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis = (i < 3) ? a.axes[i] : (i < 6) ? b.axes[i - 3] : Vector3.Cross(a.axes[(i - 6) / 3], b.axes[(i - 6) % 3]);
				// Parallel edges give no axis of their own.
				if (axis.sqrMagnitude < 1e-10f)
				{
					continue;
				}
				if (Math.Abs(Vector3.Dot(offset, axis)) > Reach(a, axis) + Reach(b, axis))
				{
					return false;
				}
			}
			return true;
		}

		// Half the length of the box's shadow on the axis.
		static float Reach(Collider.Box box, Vector3 axis)
		{
			float reach = 0f;
			for (int i = 0; i < 3; i++)
			{
				reach += Math.Abs(Vector3.Dot(box.axes[i], axis)) * Collider.Axis(box.halfSize, i);
			}
			return reach;
		}

		static void Notify(Contact contact, string phase)
		{
			if (contact.mTrigger)
			{
				string message = "OnTrigger" + phase;
				SendTo(contact.mFirst, contact.mFirstBody, message, contact.mSecond);
				SendTo(contact.mSecond, contact.mSecondBody, message, contact.mFirst);
			}
			else
			{
				string message = "OnCollision" + phase;
				SendTo(contact.mFirst, contact.mFirstBody, message, new Collision(contact.mSecond));
				SendTo(contact.mSecond, contact.mSecondBody, message, new Collision(contact.mFirst));
			}
		}

		static void SendTo(Collider collider, Rigidbody body, string message, object other)
		{
			SendToScripts(collider.mGameObject, message, other);
			if (body != null && body.mGameObject != collider.mGameObject)
			{
				SendToScripts(body.mGameObject, message, other);
			}
		}

		static void SendToScripts(GameObject go, string message, object other)
		{
			foreach (Component component in go.mComponents.ToArray())
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null && !mb.mDestroyed)
				{
					EngineLoop.Send(mb, message, other);
				}
			}
		}
	}
}
