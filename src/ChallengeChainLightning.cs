using UnityEngine;

/// <summary>
/// Hit several sheep with the strikes of one lightning. Progress is the
/// longest chain so far.
/// </summary>
public class ChallengeChainLightning : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// One strike more than the difficulty, but no more strikes than sheep to hit.
		return Mathf.Min((int)difficulty + 1, GlobalGameObjects.FlockManager.mSheeps.Count);
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_CHAIN_LIGHTNING, "number", targetAmount.ToString());
	}
}
