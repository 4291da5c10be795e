/// <summary>
/// Game environments; kUndefined is -1, outside the zero-based range of real settings.
/// </summary>
public enum Environments
{
	kUndefined = -1,
	kFarm = 0,
	kPirate = 1,
	kWildWest = 2
}
