/*
 * Plays the drop of a newborn sheep. Start spawns a baby below this object at height 1 and hides
 * it: renderers and shadow go off, collider centers move 1000 units up, and an input-ignoring
 * waiting state is forced. After delay seconds this object falls with growing speed to the ground.
 * Then the baby reappears, tinted by SetSheepColor, at the landing point, and gets a falling state
 * carrying the landing speed before this object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class SheepBirth : MonoBehaviour
{
	public float delay = 1f;
	public float speed = 1f;
	private SheepColor mSheepColor = SheepColor.kWhite;

	private float mVelocityY;

	void Start()
	{
		StartCoroutine(FallToGround());
	}
	
	public void StartAnimation()
	{
		Animator animator = GetComponent<Animator>();
		animator.SetTrigger("Birth");
	}

	IEnumerator FallToGround()
	{
		GameObject go = GlobalGameObjects.SheepSpawner.SpawnBaby(new Vector3(transform.position.x, 1f, transform.position.z));
		Renderer[] sheepRenderer = go.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < sheepRenderer.Length; ++i)
		{
			sheepRenderer[i].enabled = false;
		}
		yield return null;
		Collider[] sheepCollider = go.GetComponentsInChildren<Collider>();
		Vector3[] colliderCenter = new Vector3[sheepCollider.Length];
		for (int i = 0; i < sheepCollider.Length; ++i)
		{
			// Every collider under the baby must be a BoxCollider, or this cast throws.
			BoxCollider collider = (BoxCollider)sheepCollider[i];
			colliderCenter[i] = collider.center;
			collider.center += Vector3.up * 1000f;
		}
		ShadowMeshGenerator sheepShadow = go.GetComponent<ShadowMeshGenerator>();
		sheepShadow.SetEnabled(false);
		SheepStateMachine sheepStateMachine = go.GetComponent<SheepStateMachine>();
		StateWaiting waiting = go.AddComponent<StateWaiting>();
		waiting.acceptInputs = false;
		sheepStateMachine.ForceState(waiting);
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeNewSheep>(1, true,ItemEnum.PlaceHolder,transform.position + new Vector3(0f, 1f, 0f));

		
		yield return new WaitForSeconds(delay);

		float minY = GlobalGameObjects.WorldGenerator.GetGroundHeight(transform.position);
		RaycastHit hit;
		// A hit on the Terrain or CollisionObject3D layers, cast from one unit above this object,
		// overrides the world generator's ground height.
		if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 10000f, LayerMask.GetMask("Terrain", "CollisionObject3D")))
		{
			minY = hit.point.y;
		}
		
		while (transform.position.y > minY)
		{
			// Physics.gravity.y is negative, so velocity grows each frame; with speed 1, gravity
			// -9.81 and a 0.02 s frame it rises by about 0.196, moving about 0.004 units on the
			// first frame.
			mVelocityY -= speed * Physics.gravity.y * Time.deltaTime;
			Vector3 target = transform.position + Vector3.down * mVelocityY * Time.deltaTime;
			// Clamping to minY ends the loop exactly on the ground rather than below it.
			target.y = Mathf.Max(target.y, minY);
			transform.position = target;
			yield return null;
		}
		for (int i = 0; i < sheepRenderer.Length; ++i)
		{
			sheepRenderer[i].enabled = true;
		}
		for (int i = 0; i < sheepCollider.Length; ++i)
		{
			BoxCollider collider = (BoxCollider)sheepCollider[i];
			collider.center = colliderCenter[i];
		}
		sheepShadow.SetEnabled(true);
		BaseAnimationController animationController = go.GetComponent<BaseAnimationController>();
		animationController.SetSheepColor(mSheepColor, true);
		animationController.SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone);
		go.transform.position = new Vector3(transform.position.x, minY, transform.position.z);
		StateFalling state = go.AddComponent<StateFalling>();
		// The landing speed is passed on as a downward force for StateFalling.
		state.force = new Vector3(0f, -mVelocityY, 0f);
		sheepStateMachine.ForceState(state);
		sheepShadow.UpdatePosition();

		Destroy(gameObject);
	}
	
	public void SetSheepColor(SheepColor sheepColor)
	{
		mSheepColor = sheepColor;

		Color woolColor = CustomColor.GetColor(sheepColor);
		// Wool sprites are opaque only for white sheep; sprites tagged Sheep always get the color
		// fully opaque.
		woolColor.a = sheepColor == SheepColor.kWhite ? 1f : 0f;
		Color bodyColor = CustomColor.GetColor(sheepColor);
		bodyColor.a = 1f;
		
		if(sheepColor == SheepColor.kBlack)
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBlackSheep>(1, true, ItemEnum.PlaceHolder, null);
		
		SheepSprite[] sheepSprites = GetComponentsInChildren<SheepSprite>(true);
		foreach(SheepSprite sheepSprite in sheepSprites)
		{
			if(sheepSprite.spriteType == SheepSprite.SheepSpriteType.kWool)
			{
				if (sheepSprite.CompareTag("Sheep"))
				{
					sheepSprite.spriteRenderer.color = bodyColor;
				}
				else
				{
					sheepSprite.spriteRenderer.color = woolColor;
				}
			}
		}
	}
}
