using UnityEngine;

/// <summary>
/// Changes a CCText's mesh once its layout is done, for example recolouring its vertices. A CCText
/// runs its modifier at the end of every UpdateText; Modify writes what it changes to text.mesh.
/// </summary>
public abstract class CCTextModifier : ScriptableObject
{
	public abstract void Modify(CCText text);
}
