/// <summary>
/// Thirteen sheep colours with fixed values from 0 to 12.
/// </summary>
public enum SheepColor
{
	kBlack = 0,
	kDarkBrown = 1,
	kWhite = 2,
	kBrightGrey = 3,
	kPink = 4,
	kBrightBlue = 5,
	kBrightGreen = 6,
	kBeige = 7,
	kBlue = 8,
	kGrey = 9,
	kBrightOrange = 10,
	kBrightBrown = 11,
	kPurple = 12
}
