/// <summary>
/// Shear every woolly sheep of the flock, with scissors or lightning.
/// </summary>
public class ChallengeShearAllSheep : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		return GetNumberOfWoollySheep();
	}

	/// <summary>
	/// Sheep that grow wool or join the flock raise the target, sheep that leave lower it. The sheep
	/// already shorn stay counted.
	/// </summary>
	public override void OnFlockSizeChange()
	{
		targetAmount = currentAmount + GetNumberOfWoollySheep();
	}

	public override bool IsAvailable()
	{
		return GetNumberOfWoollySheep() > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SHEAR_ALL_SHEEP, "number", targetAmount.ToString());
	}

	private int GetNumberOfWoollySheep()
	{
		return GlobalGameObjects.FlockManager.mSheeps.FindAll(x => !x.IsBaby() && x.GetWoolSize() != WoolSizeController.WoolSize.kSizeNone).Count;
	}
}
