/*
 * Activates on start; on destroy releases inputs unless the application has already quit.
 */
using UnityEngine;

public class PopupInputhandler : GamepadUIBaseInputHandler {
    protected override void Start() {
        base.Start();
        Activate();
    }

    protected override void OnDestroy() {
        if (!Config.applicationHasQuit) {
            ReleaseInputs();
        }
    }
}
