/// <summary>
/// TutorialTurnSheep's challenge: turn a sheep around once.
/// </summary>
public class ChallengeTurnSheepSingle : Challenge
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
		// Started only by its tutorial, never picked at random.
		return false;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_TURN_SHEEP_SINGLE, "number", targetAmount.ToString());
	}
}
