/*
 * Spins its object about Z each frame, scaled by speed, wind force and frame time.
 */
using UnityEngine;

public class Windmill : MonoBehaviour {

	[SerializeField]
	Cloud.CloudMaster mCloudMaster;
	
	[SerializeField]
	float speed;

	void Update () {
		gameObject.transform.Rotate(0, 0, speed * mCloudMaster.windForce * Time.deltaTime);
	}
}
