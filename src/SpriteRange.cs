/*
 * Serializable list of sprite-and-mesh choices with a minimum and maximum value.
 */
using UnityEngine;

[System.Serializable]
public class SpriteRange
{
    public SpriteWithColliderMesh[] availiableSprites;
    public float minValue;
    public float maxValue;
}
