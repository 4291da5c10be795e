/// <summary>
/// TutorialPlay's challenge: get a happy star. A collected star counts 5, each throw or
/// roll of a sheep counts 1.
/// </summary>
public class ChallengeCollectHappystarSingle : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		return 5;
	}

	public override bool IsAvailable()
	{
		// Started only by its tutorial, never picked at random.
		return false;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_HAPPY_STARS, "number", targetAmount.ToString());
	}
}
