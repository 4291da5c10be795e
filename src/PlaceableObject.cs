/*
 * Holds a placeable's saved position and highlight state. StoreCurrentPosition freezes the value
 * Position reports while the transform keeps moving, and ReleaseStoredPosition returns it to the
 * live transform.
 */
using UnityEngine;

/// <summary>Represents an object that a user can place.</summary>
public class PlaceableObject : MonoBehaviour, Highlightable, IResetable, ISavegameSerializeable
{
	/// <summary>
	/// Position of the placeable. Setting it also updates the shadows.
	/// </summary>
	[SaveGameValue]
	public Vector3 Position {
		// While a position is stored, the setter still moves the transform but the getter keeps
		// returning the stored value.
		get { return mUseStoredPosition ? mStoredPosition : transform.position; }
		set {
			transform.position = value;

			var shadows = GetComponentsInChildren<ShadowMeshGenerator> ();
			if (shadows != null && shadows.Length > 0) {
				for (int i = 0; i < shadows.Length; i++) {
					shadows [i].UpdatePosition ();
				}
			}
		}
	}

	bool mUseStoredPosition 			 = false;
	Vector3 mStoredPosition 			 = Vector3.zero;

	public void AdjustHeight ()
	{
		// Snaps only y onto the ground height at the current x and z.
		var newY = GlobalGameObjects.WorldGenerator.GetGroundHeight (transform.position);
		transform.position = new Vector3 (transform.position.x, newY, transform.position.z);
	}

	bool mEnableHighlight = true;
	public int GetHighlightMask ()
	{
		// Zero means no highlight properties at all.
		return mEnableHighlight ? HighlightProperties.HIGHLIGHT_PROPS : 0;
	}

	public void OnLoad ()
	{
	}


	public void StoreCurrentPosition ()
	{
		mUseStoredPosition 		  = true;
		mStoredPosition    		  = transform.position;
	}

	public void ReleaseStoredPosition ()
	{
		mUseStoredPosition 		  = false;
		mStoredPosition    		  = Vector3.zero;
	}

	public void SetObjectHighlighting (bool active) {
		mEnableHighlight = active;
	}

	public void Reset () {
		mEnableHighlight = true;
	}
}
