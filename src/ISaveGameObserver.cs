/// <summary>
/// Implemented by objects that are notified before the game is saved.
/// </summary>
public interface ISaveGameObserver {
	/// <summary>
	/// Called before the game is saved.
	/// </summary>
	/// <param name="saveType">Save type.</param>
	void PreSaveGame(SaveGameManager.SaveEventType saveType);
} // end of public interface ISaveGameObserver
