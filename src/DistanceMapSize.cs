/// <summary>
/// Picks one of two sizes, small or big, for a distance map.
/// </summary>
public enum DistanceMapSize
{
	T_SMALL,
	T_BIG
}
