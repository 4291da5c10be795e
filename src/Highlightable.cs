/// <summary>
/// Interface for objects that are highlightable.
/// </summary>
public interface Highlightable {
	int GetHighlightMask();
} // end of public interface Highlightable
