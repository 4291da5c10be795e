/// <summary>
/// Sheep effect kinds; kNone is 0, and the two effects are 1 and 2.
/// </summary>
public enum SheepEffects
{
	kNone = 0,
	kPoision = 1,
	kLove = 2
}
