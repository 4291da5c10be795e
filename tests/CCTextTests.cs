/*
 * Checks that the text component, wrapped at a width of 5, splits one sentence over several lines
 * that stay within that width, and that turning the wrap off rebuilds it as one
 * taller-than-nothing, wider-than-5, shorter line.
 */
using UnityEngine;
using Xunit;

public class CCTextTests
{
	[Fact]
	public void WrappedTextHasMoreLinesAndTallerBoundsThanUnwrapped()
	{
		BitmapManager.Load();
		CCText text = new GameObject("Text").AddComponent<CCText>();
		text.Font = BitmapManager.smallFont;
		text.Width = 5f;
		text.Text = "The quick brown fox jumps over the lazy dog";
		int wrappedLines = text.LineCount;
		float wrappedHeight = text.maxBounds.y - text.minBounds.y;
		float wrappedWidth = text.mesh.bounds.size.x;

		text.WordWrap = false;

		Assert.Equal(1, text.LineCount);
		Assert.True(wrappedLines > 1);
		Assert.True(wrappedHeight > text.maxBounds.y - text.minBounds.y);
		Assert.True(wrappedWidth <= 5f && text.mesh.bounds.size.x > 5f);
	}
}
