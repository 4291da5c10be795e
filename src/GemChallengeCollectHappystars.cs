/// <summary>
/// Gem quest: collect happy stars, more than a challenge asks, within the quest's hours.
/// </summary>
public class GemChallengeCollectHappystars : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		return 10 * (int)difficulty;
	}

	public override ChallengeType GetChallengeType()
	{
		return ChallengeType.GemQuest;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS, "number", targetAmount.ToString());
	}
}
