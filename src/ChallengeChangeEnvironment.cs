/// <summary>
/// Move the flock into another environment.
/// </summary>
public class ChallengeChangeEnvironment : Challenge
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
		// Another environment has to be bought already to move into it.
		foreach (EnvironmentData environment in GlobalGameObjects.EnvironmentsManager.environments)
		{
			if (environment.GetState() == EnvironmentData.State.kStateAvailable)
			{
				return true;
			}
		}
		return false;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_ENVIRONMENT, "number", targetAmount.ToString());
	}
}
