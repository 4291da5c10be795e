/// <summary>
/// Swing a sheep through a full loop.
/// </summary>
public class ChallengeFullLoop : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge needs the swing unlocked and at least one sheep in the flock to swing.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemSwing) && GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for spending resources on the swing, the same
		// item ChallengePlaySwing uses for its priority.
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemSwing);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SWING_FULL_LOOP, "number", targetAmount.ToString());
	}
}
