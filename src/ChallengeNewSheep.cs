/// <summary>
/// Get a new sheep, born, bought or revived.
/// </summary>
public class ChallengeNewSheep : Challenge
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
		return GlobalGameObjects.FlockManager.IsNewSheepAllowed();
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_NEW_SHEEP, "number", targetAmount.ToString());
	}
}
