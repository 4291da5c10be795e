/// <summary>
/// Strike lambs with lightning, so they run away.
/// </summary>
public class ChallengeBabyLightning : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.FlockManager.mSheeps.Exists(x => x.IsBaby());
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_HIT_BABY_SHEEP, "number", targetAmount.ToString());
	}
}
