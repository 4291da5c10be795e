/// <summary>
/// Collect happy stars.
/// </summary>
public class ChallengeCollectHappystars : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// The target grows by three per whole difficulty level: difficulty 2.7 truncates to 2 and
		// asks for 6 stars, and a difficulty below 1 asks for 0.
		return 3 * (int)difficulty;
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for challenges that create happy stars.
		return GetPriorityToCreateResource(Resource.HappyStars);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_COLLECT_HAPPYSTARS, "number", targetAmount.ToString());
	}
}
