/*
 * Abstract component hooks: initialisation with a game-start flag, plus change notification.
 */
using UnityEngine;

public abstract class EnvironmentSpecificObject : MonoBehaviour {

    public abstract void Initialze(bool isGameStart);
    public abstract void OnChanged();

}
