/*
 * Handles a lightning strike on this sheep. The strike is always reported to the lightning
 * controller, and its release is reported by a delayed coroutine. Between those two steps the
 * sheep reacts only if Start has cached the input handler, the user has no input on the sheep, and
 * its current state allows flashing. The reaction sheds one wool size, reports challenge progress,
 * forces a flashed state, plays the hit sound and applies damage.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using System.Linq;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepThunderTarget")]
public class SheepThunderTarget : ThunderTarget 
{
	#region members
	private ModularInputHandler mInputHandler;
	#endregion
	
	#region initialization
	public SheepThunderTarget()
	{
		
	}
	
	public override void Start()
	{
		base.Start();
		// Cached here because HitByThunder skips the whole reaction while this is null, leaving
		// only the strike report and the delayed release.
		mInputHandler = GetComponent<ModularInputHandler>();
	}
	#endregion
	
	#region interface
	public override bool HasAnimation()
	{
		return true;
	}
	#endregion
	
	protected override void HitByThunder(int identifier)
	{
		GlobalGameObjects.LightningController.InformSheepStrike(identifier);
		SheepStateMachine stateMachine = GetComponent<SheepStateMachine>();
		if ( stateMachine != null && mInputHandler != null )
		{
			ISheepState state = stateMachine.GetCurrentState();
			// A sheep with no state counts as flashable, and any user input on the sheep blocks
			// the reaction.
			if ( !mInputHandler.HasUserInput() && ( state == null || state.CanBeFlashed()) )
			{
				WoolSizeController wool = GetComponent<WoolSizeController>();
				// Wool drops by one size only when it is above kSizeNone. Reaching kSizeNone with
				// this strike also counts toward the shearing challenge.
				if ( wool != null && wool.GetWoolSize() > WoolSizeController.WoolSize.kSizeNone )
				{
					TutorialSystem.GetInstance().FinishTutorial<TutorialWool>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
					wool.DecreaseWoolsize(false);
					
					if (wool.GetWoolSize() == WoolSizeController.WoolSize.kSizeNone)
					{
						GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeShearAllSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
					}
					
					ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceWool, 0, false, true, GetComponent<Collider>().bounds.center);
				}
				
				// This test runs before ForceState replaces the state, so it sees the state the
				// sheep had when it was hit.
				if ( state is StateSleeping )
				{
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSleepLightning>(1, 
					                                                                                   true, 
					                                                                                   ItemEnum.PlaceHolder, 
					                                                                                   transform.position + Checkmark.OFFSET_SHEEP);
				}
				else
				{
					// A talk plan takes precedence, and a love plan is only looked up when there
					// is no talk plan component.
					PlanInteraction planning = GetComponent<PlanTalkToSheep>();
					if ( planning == null )
					{
						planning = GetComponent<PlanMakeLove>();
					}
				
					if ( planning != null && planning.interacting )
					{
						GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeInterruptTalk>(1, 
						                                                                                  true, 
						                                                                                  ItemEnum.PlaceHolder, 
						                                                                                  transform.position + Checkmark.OFFSET_SHEEP);
					}
				}
				
				// The replaced state is destroyed by the state machine, so the state must be read
				// before this call.
				stateMachine.ForceState(gameObject.AddComponent<StateFlashed>());
				Vector3 pos = transform.position;
				MasterAudio.PlaySound3DAtVector3("LightningHit", pos);
				InvokeDamage();
				
			}
			
		}
	
		//so lets wait with rlease of the identifier 
		//until the animation is over
		StartCoroutine(ReleaseIdentifier(identifier));

	}

	/**
	 * We released the strike id after the delay
	 */
	IEnumerator ReleaseIdentifier(int identifier)
	{
		// WaitForSeconds uses scaled game time, so pausing or slowing time also delays the
		// release.
		yield return new WaitForSeconds(0.75f);
		GlobalGameObjects.LightningController.InformSheepStrikeEnd(mLastLightningIdentifier);
	}

	private void InvokeDamage()
	{
		FlockSheep flockSheep = GetComponent<FlockSheep>();
		if ( flockSheep != null )
		{
			flockSheep.health.value -= Mathf.Max(Thunder.DAMAGE, flockSheep.health.value);
			flockSheep.energy.value += Thunder.ENERGY;
			flockSheep.mood -= Thunder.MOOD;

			SheepRainTarget rainTarget = GetComponent<SheepRainTarget>();
			if ( rainTarget != null ) 
				rainTarget.rainAmount = 0.0f; // Reset thermal shock due to rain

			ChallengeController challengeController = GlobalGameObjects.ChallengeController;
			// For a freezing sheep, one with heat below -50, the strike counts for the challenge
			// when it is active. Health below -60 is lifted to -45, and the mood loss from above
			// is undone.
			if ( flockSheep.heat.value < -50.0f && challengeController.GetChallenge(typeof(ChallengeFreezingLightning)) != null )
			{
				challengeController.OnChallengeProgress<ChallengeFreezingLightning>(
					1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0.0f, 1.0f, 0.0f));
				
				if ( flockSheep.health.value < -60.0f )
				{
					flockSheep.health.value = -45.0f;
				}
				flockSheep.mood += Thunder.MOOD;
			}

			// Heat is raised only after the freezing check, so that check uses the heat the sheep
			// had before the strike.
			flockSheep.heat.value += Thunder.HEAT;
		}
	}
}
