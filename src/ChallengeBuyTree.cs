/// <summary>
/// TutorialTree's challenge: buy a tree seedling. The shop item reports it with its identifier, so only
/// this item counts.
/// </summary>
public class ChallengeBuyTree : Challenge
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

	protected override void Initialize()
	{
		mItem = ItemEnum.ItemTreeSeedling;
	}

	public override bool IsAvailable()
	{
		// Started only by its tutorial, never picked at random.
		return false;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_TUTORIAL_TREE_03, "number", targetAmount.ToString());
	}
}
