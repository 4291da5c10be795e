/// <summary>
/// Five resource kinds with fixed values from 0 to 4.
/// </summary>
public enum Resource
{
	HappyStars = 0,
	Wool = 1,
	Wood = 2,
	Petal = 3,
	Gem = 4
}
