using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Simple decayment handler with fixed values for all states
/// </summary>
public class DefaultDecayHandler : DecayHandler {
	/// <summary>
	/// Resetting the spawner stops a broken object from keeping the items it was producing.
	/// </summary>
	protected override void OnObjectDecayed() {
		MasterAudio.PlaySound3DAtVector3("ObjectDestroy", transform.position, 1f, null, 0, null);

		ItemSpawner s = GetComponent<ItemSpawner>();
		if (s != null) {
			s.Reset();
		}
	}

	protected override void OnWillBeRemoved() {}
}
