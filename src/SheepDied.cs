/*
 * Turns a dead sheep's sprites into puffs that rise to the cloud layer. RiseToSky must run first.
 * It picks a target tint and merged cloud size from the sheep color's brightness, and gives each
 * sprite a random delay, rise and fade time and a jittered target. Update moves and fades each
 * sprite and drops finished entries. When none remain, it asks CloudMaster for one cloud at the
 * sheep's x and z and destroys this object.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Sheep died is instantiated when the sheep dies and controls the rise into the sky accompanied by the 
/// "turning of the sheeps color" animation
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/PrefabDie/SheepDied")]
public class SheepDied : MonoBehaviour
{
	/// <summary>
	/// Per-sprite state; riseDelay counts down before riseTimer starts, while decolorationTimer
	/// runs from the first frame.
	/// </summary>
	private class SheepCloudAdditionalInformation
	{
		// rise und decolouration
		public float riseTimer =0;
		public float targetRiseTime = 0;
		public float decolorationTimer = 0;
		public float targetDecolorationTime = 0;
		
		// style parameters
		public float riseDelay;
		
		// shortcuts for performance
		public SpriteRenderer spriteRenderer;
		public Transform transform;
		public Vector3 targetPosition;
		public Vector3 startingPosition;
		public Color startingColor;
		public Color targetColor;

	}
	
	private List<SheepCloudAdditionalInformation> mAllCloudInformations;
	
	public float RiseToSkyMaximumDelay = 2f;
	public float MaximumRiseTime = 4f;
	public float MinimumRiseTime = 2f; 
	public float MaximumDecolorationTime = 1.5f;
	public float MinimumDecolorationTime = 1f;

	protected Vector3 targetCloudPosition;
	
	private float mTimer = 0;
	private int mMergedCloudsize = 0;
	
	void Update () 
	{
		// do not go on if there are no subclouds to process
		if(mAllCloudInformations!=null && mAllCloudInformations.Count>0) 
		{
			mTimer+=Time.deltaTime;
			float delay1 = .05f;
			float relPointDelay1 = .9f;
			
			foreach(SheepCloudAdditionalInformation sci in mAllCloudInformations)
			{
				// handle rise
				if(sci.riseDelay<=0)
				{
					// normalized time
					float t = Mathf.Clamp01(sci.riseTimer/sci.targetRiseTime);
					Vector3 newPos;
					
					// linear overshoot interpolation
					if(t<relPointDelay1)
					{
						// For the first 90% of the rise the sprite moves linearly to 5% above the
						// target height, then back down in the last 10%; a target y of 20 peaks at
						// 21 when t reaches 0.9.
						newPos = Vector3.Lerp(sci.startingPosition, new Vector3(sci.targetPosition.x, sci.targetPosition.y*(1+delay1), sci.targetPosition.z),t/relPointDelay1);
					}
					else
					{
						newPos = Vector3.Lerp(new Vector3(sci.targetPosition.x, sci.targetPosition.y*(1+delay1), sci.targetPosition.z), sci.targetPosition,(t-relPointDelay1)/(1-relPointDelay1));
					}
					
					sci.transform.position = newPos;
					sci.riseTimer+=Time.deltaTime;
				}
				else
				{
					sci.riseDelay-=Time.deltaTime;
				}
				
				// linear interpolation
				float t2 = Mathf.Clamp01(sci.decolorationTimer/sci.targetDecolorationTime);
				// Fading ignores riseDelay, so a sprite can finish its color change before it
				// starts rising.
				sci.spriteRenderer.color = Color.Lerp(sci.startingColor,sci.targetColor,t2);
				sci.decolorationTimer+=Time.deltaTime;
			}

			// remove finished clouds, and once last cloud is finished destroy object
			mAllCloudInformations = mAllCloudInformations.Where(x=>x.riseTimer<x.targetRiseTime).ToList();
			
			// Entries leave once riseTimer reaches targetRiseTime; when the last one leaves, one
			// merged cloud replaces all the puffs.
			if(mAllCloudInformations.Count==0)
			{
				GlobalGameObjects.CloudMaster.CreateCloud(targetCloudPosition, mMergedCloudsize);
				Destroy(gameObject);
			}
		}
	}

	public void RiseToSky(Color sheepColor)
	{

		Color targetColor = Color.white;

		mMergedCloudsize = (Mathf.FloorToInt(8 + 2*Random.value));
		// Weights 0.3, 0.59, 0.11: white gives 1.0, keeping the white tint and a size of usually 8
		// or 9; pure red gives 0.3, so dark gray and size 32; 0.4 up to 0.75 gives light gray and
		// usually 16 to 19.
		float sumCol = Vector3.Dot(new Vector3(sheepColor.r,sheepColor.g,sheepColor.b),new Vector3(.3f,.59f,.11f));
		
		if(sumCol<.4f)
		{
			mMergedCloudsize = Mathf.FloorToInt(32);
			// Both gray tints have alpha 0, so darker sheep fade out, while the white tint keeps
			// alpha 1.
			targetColor = new Color(.375f,.375f,.375f,0);
		}
		else if(sumCol<.75f)
		{
			targetColor = new Color(.733f,.733f,.733f,0);
			mMergedCloudsize = (Mathf.FloorToInt(16 + 4*Random.value));
		}
		
		mAllCloudInformations = new  List<SheepCloudAdditionalInformation>();
	
		// fetch all sprites for this sheep - "tesselate" to clouds
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		// The cloud layer height depends on the sheep's z position.
		float cloudLayerHeight = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(transform.position.z);
		targetCloudPosition = new Vector3(transform.position.x, cloudLayerHeight, transform.position.z);
		for (int i = sprites.Count(); i > 0; --i)
		{
			SpriteRenderer sprite = sprites[i - 1];

			mAllCloudInformations.Add(new SheepCloudAdditionalInformation(){
				targetRiseTime = Random.Range(MinimumRiseTime, MaximumRiseTime),
				spriteRenderer = sprite,
				riseDelay = Random.Range(0f, RiseToSkyMaximumDelay),
				targetDecolorationTime = Random.Range(MinimumDecolorationTime, MaximumDecolorationTime),
				transform = sprite.transform,
				targetPosition = new Vector3(sprite.transform.position.x, cloudLayerHeight, sprite.transform.position.z) + new Vector3(Random.Range(-.2f,.2f),Random.Range(-.2f,.2f),Random.Range(-.2f,.2f)), // jitter
				startingPosition = sprite.transform.position,
				startingColor = sprite.color,
				targetColor = targetColor
			});
		}
	}
}
