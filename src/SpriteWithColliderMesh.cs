/*
 * Serializable pair of a sprite and a mesh, editable as a nested field.
 */
using UnityEngine;

[System.Serializable]
public class SpriteWithColliderMesh
{
    public Sprite sprite;
    public Mesh mesh;
}
