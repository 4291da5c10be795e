/*
 * Checks that the loaded table turns a known key into its text and returns an unknown key
 * unchanged.
 */
using Xunit;

public class LanguageTests
{
	[Fact]
	public void KeyWithTextReadsItsTextAndKeyWithoutTextReadsAsItself()
	{
		galrerel.Language.Load("Localization");

		Assert.Equal("Rain Maker", galrerel.Language.Get("T_ACHIEVEMENT_NAME_RAIN_MAKER"));
		Assert.Equal("T_NOT_IN_THE_TABLE", galrerel.Language.Get("T_NOT_IN_THE_TABLE"));
	}
}
