/// <summary>
/// Marks objects as savegame serializables.
/// </summary>
public interface ISavegameSerializeable {
	/// <summary>
	/// Raises the load event.
	/// </summary>
	void OnLoad ();
} // end of public interface ISavegameSerializeable
