/// <summary>
/// Let sheep drink, from water, coffee, milk or a water source.
/// </summary>
public class ChallengeSheepDrink : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SHEEP_DRINK, "number", targetAmount.ToString());
	}
}
