/// <summary>
/// TutorialPoison's challenge: let the poisoned sheep eat herbs.
/// </summary>
public class ChallengeEatHerbs : Challenge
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
		return galrerel.Language.GetStringWithParams(Strings.T_TUTORIAL_MUSHROOM_03, "number", targetAmount.ToString());
	}
}
