/*
 * Short-lived beam effect: it plays a 3D sound, refreshes its light mesh each frame, darkens an
 * assigned sheep as it shrinks, and after 3.75 seconds destroys itself and its tombstone effect.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ResurrectionBeam : MonoBehaviour {

	private LightMeshGenerator mGen;

	private ColorizableSheep colorSheep;
	private ColorZone cZone;

	public GameObject tombstoneFx;
	public GameObject sheep;

	void Start () {
		Invoke("CleanUp", 3.75f);
		mGen = GetComponent<LightMeshGenerator>();
		
		cZone = GetComponent<ColorZone>();

		MasterAudio.PlaySound3DAtVector3AndForget("ResurrectionBeam", transform.position, 1, null, 0.5f, null);
	}

	void Update () {
		mGen.SetDirty();
		if(sheep != null && cZone != null)
		{
			if(colorSheep == null)
			{
				colorSheep = sheep.GetComponent<ColorizableSheep>();
			}
			if(!cZone.forceDefault)
			{
				// Light weight is one minus the clamped x scale: scale 0.25 gives 0.75, and scale
				// 1 or more gives 0.
				colorSheep.SetLight(new Color(0.1f, 0.1f, 0.1f, 1), (1 - Mathf.Clamp01(transform.localScale.x)));
				colorSheep.UpdateColor(true);
			}
		}
	}
	
	void CleanUp()
	{
		Destroy(tombstoneFx);
		Destroy(gameObject);
	}
}
