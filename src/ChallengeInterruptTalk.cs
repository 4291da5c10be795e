/// <summary>
/// Strike talking or flirting sheep with lightning.
/// </summary>
public class ChallengeInterruptTalk : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		// The fraction is dropped, so difficulty 3.7 gives a reward of 5.
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// Talking needs a partner, so the flock must have at least two sheep.
		return GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_INTERRUPT_TALK, "number", targetAmount.ToString());
	}
}
