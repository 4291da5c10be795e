/// <summary>
/// Burn flowers with lightning.
/// </summary>
public class ChallengeDestroyFlower : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		// The reward is the truncated difficulty plus two; availability and the target count are
		// inherited from the base class.
		return (int)difficulty + 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_DESTROY_FLOWERS, "number", targetAmount.ToString());
	}
}
