/// <summary>
/// Get a black sheep, born, coloured or revived.
/// </summary>
public class ChallengeBlackSheep : Challenge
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
		return GlobalGameObjects.FlockManager.IsNewSheepAllowed() || !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemColorBlack);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_BLACK_SHEEP, "number", targetAmount.ToString());
	}
}
