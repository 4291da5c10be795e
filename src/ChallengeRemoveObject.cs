/// <summary>
/// Drag objects off the pasture.
/// </summary>
public class ChallengeRemoveObject : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		// The cast truncates, so difficulty 0.9 still gives the base reward of 2.
		return (int)difficulty + 2;
	}

	public override string GetChallengeDescription()
	{
		// The target count fills the "number" placeholder.
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_REMOVE_DECO_OBJECT, "number", targetAmount.ToString());
	}
}
