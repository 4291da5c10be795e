/// <summary>
/// Marks objects as objects that may request a hightlight state.
/// </summary>
public interface IHighlightRequester {
	HighlightProperties GetHighlightProperties();
} // end of public interface IHighlightRequester
