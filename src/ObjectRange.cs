/*
 * Serializable list of candidate objects with a minimum and maximum value.
 */
using UnityEngine;

[System.Serializable]
public class ObjectRange
{
    public GameObject[] availiableObjects;
    public float minValue;
    public float maxValue;
}
