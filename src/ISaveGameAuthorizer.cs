/// <summary>
/// implementors may block the saving of savegame
/// </summary>
public interface ISaveGameAuthorizer {
	/// <summary>
	/// Whether saving the game is allowed.
	/// </summary>
	/// <returns><c>true</c>, if save game was allowed, <c>false</c> otherwise.</returns>
	bool AllowSaveGame();
} // end of public interface ISaveGameAuthorizer
