/*
 * Runs a sheep's death sequence. Only a forced abort can stop it, and it cannot be crashed.
 * BeginState notifies the tutorial, event, state-machine and flock systems, removes the
 * exclamation mark and adds achievement progress, then starts the Dying coroutine. The coroutine
 * steps through the State phases using a timer. Fall plays the death animation, CloudSpawning
 * spawns a cloud tinted in the wool colour, and RiseToSky hands the colour to the cloud and
 * returns the sheep to the object pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateDying")]
public class StateDying : ISheepState {

	public override bool AllowThoughtBubble() {
		return false;
	}

	public override bool CanBeAborted(AbortType abortType)
	{
		if(abortType == AbortType.kAbortForced)
			return true;
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}

	enum State {
		Fall,
		CloudSpawning,
		RiseToSky,
		Finished
	}

	private static GameObject dyingPrefab;

	private Dictionary<Transform, Vector3> spriteTransfromStartPositions;

	protected override void BeginState(ISheepState previousState)
	{
		// the sheep has successfully died and he won't be aborted
		TutorialSystem.GetInstance().OnObjectRemoved(gameObject);
		mSheepEventController.Throw("OnSheepDied");
		mSheepStateMachine.SheepDies();

		mFlockSheep.OnSheepDied();

		GetComponent<SheepChallengeHandler>().RemoveExclamationMark();

		GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.sheephappens", 1);
		StartCoroutine(Dying());
	}

	private IEnumerator Dying() {
		State currentState = State.Fall;
		// PositiveInfinity marks a phase whose setup has not run yet. The setup replaces it with
		// that phase's duration.
		float timer = float.PositiveInfinity;
		GameObject sheepDie = null;

		while(currentState != State.Finished) {
			if(timer == float.PositiveInfinity) {
				switch(currentState) {
					case State.Fall: {
						AnimationData animData = Animations.FullSheepDie;
						mSheepAnimationController.ForcePlayAnimation(animData);
						// The phases split one clip length 20/80. If GetDuration(100) gives 2 s,
						// Fall lasts 0.4 s and CloudSpawning 1.6 s.
						timer = animData.GetDuration(100) * 0.2f;
						break;
					}
					case State.CloudSpawning: {
						sheepDie = ObjectPool.GetInstance().GetObject(
						             ObjectPool.ObjectType.kSheepDying, 0, false, true, transform.position);
						// The cloud is spawned at the sheep's position at twice its scale, which
						// keeps the sheep's facing sign.
						sheepDie.transform.localScale = transform.localScale * 2;

						timer = Animations.FullSheepDie.GetDuration(100) * 0.8f;

						yield return new WaitForEndOfFrame();

						SpriteRenderer[] cloudSpriteRenderers = sheepDie.GetComponentsInChildren<SpriteRenderer>(true);
						Color sheepWoolColor = mSheepAnimationController.GetWoolColor();
						// The cloud sprites, inactive ones included, get the wool colour at zero
						// alpha and start invisible.
						sheepWoolColor.a = 0;
						foreach(SpriteRenderer cloudSpriteRenderer in cloudSpriteRenderers) {
							cloudSpriteRenderer.color = sheepWoolColor;
						}

						break;
					}
					case State.RiseToSky: {
						if(sheepDie != null) {
							SheepDied sheepDiedComponent = sheepDie.GetComponent<SheepDied>();
							sheepDiedComponent.RiseToSky(mSheepAnimationController.GetWoolColor());
						}

						ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kSheepAdult, 0, true);
						yield break;
					}
				}
			}

			yield return new WaitForEndOfFrame();

			timer -= Time.deltaTime;
			if(timer < 0) {
				timer = float.PositiveInfinity;
				// The next phase follows enum declaration order, so reordering State changes the
				// sequence.
				currentState++;
			}
		}

		ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kSheepAdult, 0, true);
		yield return null;
	}
}
