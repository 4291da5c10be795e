/// <summary>
/// Make the pasture bigger.
/// </summary>
public class ChallengeIncreasePasture : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// A single time is enough.
		return 1;
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.PastureLimitter.CanIncreasePasture();
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_INCREASE_PASTURE, "number", targetAmount.ToString());
	}
}
