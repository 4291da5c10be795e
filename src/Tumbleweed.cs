using UnityEngine;


/// <summary>
/// Pushes a tumbleweed along x with the controller's wind force until its x speed reaches the
/// controller's maxSpeed, and refreshes its shadow mesh every frame.
/// </summary>
public class Tumbleweed : MonoBehaviour {
	private WorldConstraints mConstraints;
	private ShadowMeshGenerator mShadowMeshGen;
	public TumbleweedController mController;
	private PhysicObject mPhysicObject;

	void Start () {
		mConstraints = GlobalGameObjects.WorldConstraints;
		mShadowMeshGen = GetComponent<ShadowMeshGenerator>();
		mController = GlobalGameObjects.EnvironmentsManager.GetComponent<TumbleweedController>();
		mPhysicObject = GetComponent<PhysicObject>();
	}

	void Update () {
		if (Mathf.Abs(mPhysicObject.GetVelocity().x) < mController.maxSpeed) {
			mPhysicObject.AddForce(new Vector3(mController.movementFactor * Time.deltaTime,0,0));
		}

		mShadowMeshGen.SetDirty();

		// This margin is wider than the controller's 7-unit spawn offset, so a freshly placed
		// tumbleweed is not switched off right away.
		float range = 7.5f;
		if (transform.position.x > mConstraints.worldMax.x + range || transform.position.x < mConstraints.worldMin.x - range) {
			gameObject.SetActive(false);
		}
	}
}
