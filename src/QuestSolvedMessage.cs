using UnityEngine;

/// <summary>
/// A queued message that tells a challenge is solved, with the challenge's icon. When it is shown,
/// the challenge's balloon pops with success, which hands out the reward. challenge must be set
/// before the message is shown; ChallengeController has destroyed the component by then, but its
/// values can still be read.
/// </summary>
public class QuestSolvedMessage : TextWithIconMessage {

	public Challenge challenge;

	protected override void Start(){
		MessageText = galrerel.Language.Get(Strings.T_CHALLENGE_SOLVED);
		sprite = challenge.GetChallengeIcon().Icon;
		base.Start();

		GlobalGameObjects.ChallengeController.DestroyBalloon(challenge.GetType().ToString(), true);
	}
}
