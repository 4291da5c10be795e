/*
 * Maps each SheepColor to a fixed Color. The table is built from 0–255 RGB triples on the first
 * GetColor call and reused afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomColor
{
	private static Dictionary<SheepColor, Color> mColors = null;

	/// <summary>
	/// Divides each channel by 255 to reach the 0–1 range Color expects; alpha is 1. For example,
	/// 255 gives 1.0 and 100 gives about 0.39.
	/// </summary>
	private static Color MakeColor(int r, int g, int b)
	{
		return new Color((float)r / 255.0f, (float)g / 255.0f, (float)b / 255.0f);
	}

	public static Color GetColor(SheepColor color)
	{
		if (mColors == null)
		{
			mColors = new Dictionary<SheepColor, Color>();
			mColors.Add(SheepColor.kDarkBrown, MakeColor(112, 75, 50));
			mColors.Add(SheepColor.kBlack, MakeColor(70, 70, 70));
			mColors.Add(SheepColor.kBrightGrey, MakeColor(187, 187, 187));
			mColors.Add(SheepColor.kPink, MakeColor(255, 225, 255));
			mColors.Add(SheepColor.kBrightBlue, MakeColor(200, 240, 255));
			mColors.Add(SheepColor.kBrightGreen, MakeColor(180, 225, 110));
			mColors.Add(SheepColor.kBeige, MakeColor(220, 220, 175));
			mColors.Add(SheepColor.kBlue, MakeColor(115, 180, 220));
			mColors.Add(SheepColor.kGrey, MakeColor(100, 100, 100));
			mColors.Add(SheepColor.kBrightOrange, MakeColor(255, 220, 135));
			mColors.Add(SheepColor.kWhite, MakeColor(255, 255, 255));
			mColors.Add(SheepColor.kBrightBrown, MakeColor(173, 110, 69));
			mColors.Add(SheepColor.kPurple, MakeColor(180, 131, 211));
		}

		// A SheepColor not added above makes the indexer throw KeyNotFoundException.
		return mColors[color];
	}
}
