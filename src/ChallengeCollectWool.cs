/// <summary>
/// Collect wool.
/// </summary>
public class ChallengeCollectWool : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// The target is three per truncated difficulty level, so difficulty 3.5 asks for 9 wool
		// and difficulty 0.8 asks for 0.
		return 3 * (int)difficulty;
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for resource-creating challenges, keyed to wool.
		return GetPriorityToCreateResource(Resource.Wool);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_COLLECT_WOOL, "number", targetAmount.ToString());
	}
}
