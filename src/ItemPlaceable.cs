/*
 * Buys a placeable shop item and takes the object from the pool at the ground height under the
 * target. It then bounces the object, copies the target's random variant, plays a placement sound
 * and reports deco progress. The bool-flag overload forwards to the callback overload with no
 * callbacks, and subclasses override that overload. Bounce and SpawnHappyStars are public static
 * helpers: Bounce scales an object up and back over a quarter second and, when asked, spawns the
 * star effect once at the halfway point.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class ItemPlaceable : ShopItem
{
	/// <summary>
	/// isForFree is not used here; the purchase below always passes false to BuyItem.
	/// </summary>
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		ActivateItem(target, null, null);
	}

	public override int GetHighlightBitMask()
	{
		return 0;
	}

	public virtual void ActivateItem(InputHandler target, System.Action successCallback, System.Action failCallback)
	{
		// Only items whose itemType is kTypePlaceableItem do anything; any other type returns
		// without buying.
		if (itemType == ShopItemType.kTypePlaceableItem)
		{
			// The position is captured before the purchase, and its y is replaced with the ground
			// height inside the callback, so the object sits on the terrain under the target.
			Vector3 position = target.transform.position;
			BuyItem(new ShopItemSuccess(() =>
			{
				position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);

				ObjectPool objectPool = ObjectPool.GetInstance();
				GameObject placedObject = objectPool.GetObject(poolType, poolVariation, false, true, position);
				// Only pooled objects with a DecayHandler get the bounce, and that handler's
				// particleMesh shapes the star effect.
				DecayHandler decayHandler = (placedObject != null) ? placedObject.GetComponent<DecayHandler>() : null;
				if (decayHandler != null)
				{
					StartCoroutine(Bounce(placedObject, true, decayHandler.particleMesh));
				}
				RandomizableObject placedRandomizable = (placedObject != null) ? placedObject.GetComponent<RandomizableObject>() : null;
				RandomizableObject previewRandomizable = target.GetComponent<RandomizableObject>();
				if (placedRandomizable != null && previewRandomizable != null)
				{
					// Makes the placed object show the same variant index as the target it was
					// placed from.
					placedRandomizable.ActivateObjectByIndex(previewRandomizable.GetIndex());
				}
				MasterAudio.PlaySound3DAtVector3AndForget("ShopItemPlace", position);
				if (successCallback != null)
				{
					successCallback();
				}
				// Progress counts when the category is deco objects itself or its parent category
				// is deco objects.
				if ((category == ShopItemCategory.kDecoObjects) || (ShopItemCategoryRelations.GetParentCategoryFor(category) == ShopItemCategory.kDecoObjects))
				{
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoItems>(1, true, ItemEnum.PlaceHolder, target.transform.position + new Vector3(0, 1, 0));
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoCategory>(1, true, itemIdentifier, target.transform.position + new Vector3(0, 1, 0));

					GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.artcollector", 1);
				}
				// Returns 1 when the pool produced an object and 0 otherwise. The sound, the
				// success callback and the deco progress above run in both cases.
				return (placedObject != null) ? 1 : 0;
			}), delegate () {
				if (failCallback != null)
				{
					failCallback();
				}
			}, false, target.gameObject);
		}
	}

	public static IEnumerator Bounce(GameObject go, bool showHappyStars = false, Mesh mesh = null)
	{
		// With duration 0.25 and maxExtends 1.2, a scale of 1 grows to 1.2 by 0.125 s and shrinks
		// back by 0.25 s. Vector3.Lerp clamps t to 0..1, so a frame that steps past the end still
		// lands on the origin scale.
		float maxExtends = 1.2f;
		float timer = 0.0f;
		float duration = 0.25f;
		Vector3 origin = go.transform.localScale;
		Vector3 max = go.transform.localScale * maxExtends;
		bool shownHappyStars = false;
		while (timer < duration)
		{
			timer += Time.deltaTime;
			if (timer < duration / 2f)
			{
				go.transform.localScale = Vector3.Lerp(origin, max, timer / (duration / 2f));
			}
			else
			{
				// The stars spawn only once, on the first frame past the halfway point, and only
				// when showHappyStars was requested.
				if (!shownHappyStars && showHappyStars)
				{
					SpawnHappyStars(go, mesh);
					shownHappyStars = true;
				}
				go.transform.localScale = Vector3.Lerp(max, origin, (timer - duration / 2f) / (duration / 2f));
			}
			yield return new WaitForEndOfFrame();
		}
		yield return null;
	}

	public static void SpawnHappyStars(GameObject go, Mesh mesh)
	{
		int kStarAmount = 20;
		GameObject original = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/Props/prefBuildFXBling");
		GameObject starEffect = (GameObject)UnityEngine.Object.Instantiate(original, go.transform.position + Vector3.up * 0.3f + Vector3.back * 1f, Quaternion.identity);
		starEffect.transform.localScale = Vector3.one;
		if (mesh != null)
		{
			starEffect.GetComponent<MeshFilter>().mesh = mesh;
			// Emission scales with the mesh's x by y bounds area. For example, a 1 by 0.5 mesh
			// gives floor(0.5 * 20) = 10 particles. Without a mesh, the prefab keeps its own mesh
			// and emission.
			int iAmount = Mathf.FloorToInt(mesh.bounds.size.x * mesh.bounds.size.y * kStarAmount);
			starEffect.GetComponent<ParticleEmitter>().minEmission = iAmount;
			starEffect.GetComponent<ParticleEmitter>().maxEmission = iAmount;
		}
	}
}
