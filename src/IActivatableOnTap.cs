using UnityEngine;

/// <summary>
/// Marks an object as activatable on tap.
/// </summary>
public interface IActivatableOnTap {
	#region INTERFACE

	/// <summary>
	/// Returns the priority of this.
	/// </summary>
	int GetPriority();

	/// <summary>
	/// Called on tap begin.
	/// </summary>
	bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod);

	/// <summary>
	/// Called on tap success.
	/// </summary>
	/// <param name="screenPosition">Screen position.</param>
	/// <param name="justCleanUpActivatedByInputMethod">If true the call only cleans up.</param>
	/// <param name="inputMethod">Input method.</param>
	bool OnTapSuccess(Vector3 screenPosition, bool justCleanUpActivatedByInputMethod, ActivateOnTap.ActivatedByInputMethod inputMethod);


	/// <summary>
	/// Whether the object receives hit events.
	/// </summary>
	bool ReceiveHitEvents();
	#endregion
} // end of public interface IActivatableOnTap
