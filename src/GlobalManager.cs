using UnityEngine;

/// <summary>
/// Marks the scene object whose children are the manager objects. The save game finds a saved
/// manager again as the child of this object with the saved name.
/// </summary>
public class GlobalManager : MonoBehaviour
{
}
