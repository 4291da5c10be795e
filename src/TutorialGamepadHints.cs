/*
 * Each frame, shows the target object only while at least one gamepad is active and hides it
 * otherwise.
 */
using UnityEngine;

public class TutorialGamepadHints : MonoBehaviour
{
	public GameObject target;

	private void Update()
	{
		if (target == null) {
			return;
		}

		bool activeGamePad = GamePadController.GetActiveGamePads().Count > 0;
		// SetActive is called only when the state changes.
		if (activeGamePad != target.activeSelf) {
			target.SetActive(activeGamePad);
		}
	}
}
