/*
 * Holds a reference to a shadow mesh generator for other components to read.
 */
using UnityEngine;

public class ShadowObject : MonoBehaviour
{
    public ShadowMeshGenerator shadowCaster;
}
