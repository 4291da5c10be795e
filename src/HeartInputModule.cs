/// <summary>
/// A flying object that rises back to its layer at half speed.
/// </summary>
public class HeartInputModule : FlyingObjectModule
{
	protected override void Start()
	{
		base.Start();
		mSpeedFactor = 0.5f;
	}
}
