/// <summary>
/// Marks objects as resetable.
/// </summary>
public interface IResetable {
	#region INTERFACE
	/// <summary>
	/// A MonoBehaviour implementing this also has Reset called by the Unity editor when the
	/// component is reset.
	/// </summary>
	void Reset();
	#endregion
} // end of public interface IResetable
