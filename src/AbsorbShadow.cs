using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Component to absorb shadows of other ShadowObject objects via Trigger
/// </summary>
public class AbsorbShadow : MonoBehaviour
{
	private List<ShadowObject> mShadows = new List<ShadowObject>();

	private float mMaxDist;
	private bool mDestroyed;

	private IEnumerator Start()
	{
		// mMaxDist stays 0 until both frames pass, so FixedUpdate divides by zero before then and
		// Clamp01 receives infinity or NaN.
		yield return null;
		yield return null; // wait 2 frames because trigger one initialized

		// Get minimum distance squared from center to trigger
		Bounds b = GetComponent<Collider>().bounds;
		// The smaller horizontal extent squared is used, so objects at the nearer trigger edge
		// already reach modifier 1.
		mMaxDist = Mathf.Min(b.extents.x * b.extents.x, b.extents.z * b.extents.z);
	}

	void OnTriggerEnter(Collider other)
	{
		// if new other, just add
		CheckForNewObject(other);
	}

	// Trigger squares solidity in relation to distance from center
	void FixedUpdate()
	{
		if (mDestroyed)
		{
			return;
		}

		for (int i = mShadows.Count - 1; i >= 0; --i)
		{
			if(mShadows[i] == null)
			{
				mShadows.RemoveAt(i);
				continue;
			}

			ShadowObject shadowObj = mShadows[i];

			// if object gets nearer to center, absorb more
			Bounds wBounds = GetComponent<Collider>().bounds;
			float dist = (wBounds.center - shadowObj.transform.position).sqrMagnitude;
			// Squared distance over squared extent: halfway to the edge gives 0.25, so absorption
			// strengthens quadratically toward the center.
			float modifier = Mathf.Clamp01(dist / mMaxDist);
			shadowObj.shadowCaster.SetAbsorbModifier(modifier);
		}
	}

	void OnTriggerExit(Collider other)
	{
		ShadowObject shadow = other.GetComponent<ShadowObject>();

		if (shadow != null && mShadows.Contains(shadow))
		{
			// Modifier 1 restores the caster's full shadow when it leaves the trigger.
			shadow.shadowCaster.SetAbsorbModifier(1);
			mShadows.Remove(shadow);
		}
	}

	void OnDestroy()
	{
		// Set before resetting so FixedUpdate stops touching the list once teardown begins.
		mDestroyed = true;
		ResetAllObjects();
	}

	void OnDisable()
	{
		// if boden disabled, reset all sheep
		ResetAllObjects();
	}

	void OnEnable()
	{
		Bounds wBounds = GetComponent<Collider>().bounds;
		float radius =  wBounds.extents.x > wBounds.extents.z? wBounds.extents.x : wBounds.extents.z;
		// Triggers entered while disabled send no OnTriggerEnter, so current overlaps are gathered
		// by hand; the larger extent is used as radius.
		Collider[] overlaps = Physics.OverlapSphere(transform.position, radius);

		// check for new objects colliders for whom ontriggerenter calls were lost while being disabled
		foreach (Collider col in overlaps)
		{
			CheckForNewObject(col);
		}
	}

	private void CheckForNewObject(Collider other)
	{
		ShadowObject shadow = other.GetComponent<ShadowObject>();

		// is a shadow, and not yet known, and layer is not own layer
		if(shadow != null && !mShadows.Contains(shadow)
			&& shadow.shadowCaster.gameObject.GetInstanceID() != gameObject.GetInstanceID()
			&& shadow.shadowCaster.gameObject.layer != LayerMask.NameToLayer("CollisionObject3D"))
		{
			mShadows.Add(shadow);
		}
	}

	private void ResetAllObjects()
	{
		for (int i = mShadows.Count - 1; i >= 0; --i)
		{
			ShadowObject shadow = mShadows[i];
			shadow.shadowCaster.SetAbsorbModifier(1);
		}

		mShadows.Clear();
	}
}
