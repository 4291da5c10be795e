/*
 * Tracks which game objects on two chosen layers overlap this object's triggers, grouping all
 * colliders of one object into a single CollisionInformation. OnTriggerEnter and OnTriggerExit add
 * or remove colliders from the record for the touched object. LateUpdate advances each record's
 * state and drops those that ended. While any records remain and there is no user input, it sends
 * the list as "OnCollisionUpdate" through the SheepEventController. The list is created in Start
 * and replaced in OnActivated. An optional extra trigger box is built from increasedColliderData
 * and switched between its full size and a tiny size.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// CollisionInformation represents informations about collider that are attached to the gameObject which has this script attached.
/// So if you want to have more Colliders attached per gameObject, you can get the objectID "this.objectID" from each CollisionInformation instance and test it against all other CollisionInformations of "this.gameObject".
/// </summary>
public class CollisionInformation : System.IEquatable<CollisionInformation> {
	/// <summary>
	/// A record is kBegin during the frame it was made, kUpdate after that, and kEnd once its
	/// object is gone or inactive or has no colliders left; the controller deletes kEnd records.
	/// </summary>
	public enum CollisionState {
		kBegin,
		kUpdate,
		kEnd
	}
	
	private List<Collider> collider = null;
	/// <summary>
	/// Frame number at construction, so UpdateCollision can hold kBegin for the whole creation
	/// frame.
	/// </summary>
	private int mTimeCreated = 0;
	
	public CollisionInformation(Collider _collider){
		collisionState = CollisionState.kBegin;
		mTimeCreated = Time.frameCount;
		
		gameObject = _collider.gameObject;
		objectID = gameObject.GetInstanceID();
		collider = new List<Collider>();
		
		AddCollision(_collider);
	}
	
	public CollisionState collisionState { get; private set; }
	public GameObject gameObject { get; private set; }
	public int objectID { get; private set; }
	public Vector3 center { get; private set; }
	public Vector3 size { get; private set; }
	
	/// <summary>
	/// Moves the state at most one step per call. Example: a record made on frame 100 stays kBegin
	/// on frame 100 and becomes kUpdate on frame 101. It reaches kEnd only on a later call, so a
	/// record emptied in its first frame still passes through kUpdate.
	/// </summary>
	public void UpdateCollision(){
		if (collisionState == CollisionState.kBegin){
			if (Time.frameCount > mTimeCreated){
				collisionState = CollisionState.kUpdate;
			}
		}
		else if (collisionState == CollisionState.kUpdate){
			// The bool test on gameObject uses Unity's overloaded check, so a destroyed object
			// counts as missing too.
			if (!gameObject || !gameObject.activeSelf || collider == null || collider.Count == 0){
				collisionState = CollisionState.kEnd;
			}
		}
	}
	
	/// <summary>
	/// A collider already in the list is ignored, so repeated enter events do not inflate the
	/// count; bounds are recomputed only when the set changes.
	/// </summary>
	public void AddCollision(Collider other){
		if (!collider.Contains(other)){
			collider.Add(other);
			UpdateSizeAndCenter();
		}
	}
	
	public void RemoveCollision(Collider other){
		if (collider.Contains(other)){
			collider.Remove(other);
			UpdateSizeAndCenter();
		}
	}
	
	/// <summary>
	/// Size is the combined axis-aligned box of all colliders, but center is the average of the
	/// individual bounds centers, not the box's middle. Example: a box of width 1 at x=0 and one of
	/// width 3 at x=4 span -0.5 to 5.5, so size.x is 6 but center.x is 2 rather than 2.5. An empty
	/// list leaves both at zero.
	/// </summary>
	private void UpdateSizeAndCenter(){
		center = Vector3.zero;
		size = Vector3.zero;
		
		if(collider.Count > 0){
			float xMin = float.MaxValue;
			float xMax = float.MinValue;
			
			float yMin = float.MaxValue;
			float yMax = float.MinValue;
			
			float zMin = float.MaxValue;
			float zMax = float.MinValue;
			
			for (int i = 0; i < collider.Count; i++){
				Bounds bounds = collider[i].bounds;
				
				xMin = Mathf.Min(xMin, bounds.min.x);
				xMax = Mathf.Max(xMax, bounds.max.x);
				
				yMin = Mathf.Min(yMin, bounds.min.y);
				yMax = Mathf.Max(yMax, bounds.max.y);
				
				zMin = Mathf.Min(zMin, bounds.min.z);
				zMax = Mathf.Max(zMax, bounds.max.z);
				
				center += bounds.center;
			}
			center /= (float)collider.Count;
			size = new Vector3(xMax - xMin, yMax - yMin, zMax - zMin);
		}
	}
	
	/// <summary>
	/// Number of the other object's colliders currently overlapping; zero if the list is null.
	/// </summary>
	public int GetNumberOfIntersections(){
		if (collider == null){
			return 0;
		}
		return collider.Count;
	}
	
	public override string ToString ()
	{
		if (gameObject == null){
			return "CollisionInformation: GameObject is null!";
		}
		else{
			return string.Format ("CollisionInformation: {0} => {1} [{2} Intersection(s)].", gameObject.name, collisionState, collider.Count);
		}
	}
	
	// override object.Equals
	public override bool Equals(object obj) {
		if (obj == null){
			return false;
		}
		
		CollisionInformation collisionInformation = obj as CollisionInformation;
		if (collisionInformation == null){
			return false;
 		}
		else{
            return (Equals(collisionInformation));
		}
	}
	
	// override object.GetHashCode
    public override int GetHashCode()
    {
        return objectID;
    }
	
    // IEquatable<CollisionInformation>.Equals
    public bool Equals(CollisionInformation other)
    {
        if (other == null)
        {
            return false;
        }
        
        if (other.gameObject == null)
        {
            return false;
        }

        // Compares against the other record's live object ID, so a record whose object was
        // destroyed is never equal to anything; GetHashCode uses the same ID.
        return this.objectID.Equals(other.gameObject.GetInstanceID());
    }
}

[RequireComponent(typeof(SheepEventController))]
public class CollisionController : MonoBehaviour, IPoolable {

    /// <summary>
    /// Its value is used only as the edge length of the shrunk trigger in
    /// DeactivateIncreasedCollider.
    /// </summary>
    private const float TIME_TO_DELETE_COLLISION = 0.1f;

    public ColliderData increasedColliderData;

	/// <summary>
	/// One record per touching object, found by instance ID; null until Start runs.
	/// </summary>
	private List<CollisionInformation> mCollisions = null;
	
	protected int mCollisionLayer = 0;
    protected SheepEventController mSheepEventController = null;
    protected ModularInputHandler mInputHandler = null;

    private BoxCollider mIncreasedCollider = null;
	
	// Use this for initialization
	private void Start () {
		mCollisions = new List<CollisionInformation>();
		
		// Bit mask of the two layers; triggers from objects on any other layer are ignored on both
		// enter and exit.
		mCollisionLayer = LayerMask.GetMask("CollideWithSheep", "CollisionObject3D");
        mSheepEventController = GetComponent<SheepEventController>();
        mInputHandler = GetComponent<ModularInputHandler>();

        if (increasedColliderData.size != Vector3.zero)
        {
            Vector3 scale = transform.localScale;
            BoxCollider increasedCollider = gameObject.AddComponent<BoxCollider>();
            // Dividing by local scale turns the data's sizes into collider-local units: with x
            // scale 2 and data size.x 4, the collider gets size.x 2.
            increasedCollider.center = new Vector3(increasedColliderData.center.x / scale.x, increasedColliderData.center.y / scale.y, increasedColliderData.center.z / scale.z);
            increasedCollider.size = new Vector3(increasedColliderData.size.x / scale.x, increasedColliderData.size.y / scale.y, increasedColliderData.size.z / scale.z);
            increasedCollider.isTrigger = true;
            mIncreasedCollider = increasedCollider;
            // The new trigger starts shrunk until ActivateIncreasedCollider is called.
            DeactivateIncreasedCollider();
        }
	}
	
	/// <summary>
	/// Linear search by instance ID; returns null when the object has no record.
	/// </summary>
	private CollisionInformation GetCollision(GameObject collisionObject){
		for (int i = 0; i < mCollisions.Count; i++){
            if (mCollisions[i].objectID.Equals(collisionObject.GetInstanceID()))
            {
				return mCollisions[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// An object with no record gets a new one in kBegin; otherwise the collider joins its existing
	/// record.
	/// </summary>
	private void OnTriggerEnter(Collider hit){
		// Check colliding object layer
		if ((1 << hit.gameObject.layer & mCollisionLayer) == 0){
			return;
		}
		
		CollisionInformation collision = GetCollision(hit.gameObject);
		if (collision == null){
			mCollisions.Add(new CollisionInformation(hit));
		}
		else{
			collision.AddCollision(hit);
		}
	}
	
	/// <summary>
	/// Only removes the collider; the record itself is deleted later in LateUpdate once its state
	/// reaches kEnd. Exits from objects without a record do nothing.
	/// </summary>
	private void OnTriggerExit(Collider hit){
		// Check colliding object layer
		if ((1 << hit.gameObject.layer & mCollisionLayer) == 0){
			return;
		}
		
		CollisionInformation collision = GetCollision(hit.gameObject);
		if (collision != null){
			collision.RemoveCollision(hit);
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (mCollisions.Count > 0){
			// Walks backwards so RemoveAt does not shift the next record past the index.
			for (int i = mCollisions.Count - 1; i >= 0; --i){
                mCollisions[i].UpdateCollision();
                if (mCollisions[i].collisionState == CollisionInformation.CollisionState.kEnd)
                {
                    mCollisions.RemoveAt(i);
                }
			}

            // Sent every frame while records remain, but held back while the input handler reports
            // user input.
            if(mCollisions.Count > 0 && !mInputHandler.HasUserInput())
            {
                mSheepEventController.Throw("OnCollisionUpdate", mCollisions);
            }
            
		}
	}

    /// <summary>
    /// Restores the full size from the data, divided by the current local scale.
    /// </summary>
    public void ActivateIncreasedCollider()
    {
        if (mIncreasedCollider != null)
        {
            Vector3 scale = transform.localScale;
            mIncreasedCollider.size = new Vector3(increasedColliderData.size.x / scale.x, increasedColliderData.size.y / scale.y, increasedColliderData.size.z / scale.z);
        }
    }

    public void DeactivateIncreasedCollider()
    {
        if (mIncreasedCollider != null)
        {
            // Shrinks the box to 0.1 local units per axis instead of disabling the component.
            mIncreasedCollider.size = new Vector3(TIME_TO_DELETE_COLLISION, TIME_TO_DELETE_COLLISION, TIME_TO_DELETE_COLLISION);
        }
    }

    void OnDrawGizmosSelected()
    {
        if (increasedColliderData.size != Vector3.zero)
        {
            // Drawn at world position plus the data center, using the unscaled data size.
            Gizmos.DrawWireCube(transform.position + increasedColliderData.center, increasedColliderData.size);
        }
    }

    public void OnActivated()
    {
        // A new list drops every record from the previous activation.
        mCollisions = new List<CollisionInformation>();
    }

    public void OnDeactivated()
    {
        
    }

    public void OnCreated()
    {
        
    }

    public int GetPoolPriority()
    {
        return 1;
    }
}
