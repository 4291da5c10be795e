/*
 * Resource handler that marks its object as a petal.
 */
using UnityEngine;

public class PetalInputHandler : ResourceInputHandler
{
    protected override void Start()
    {
        base.Start();
        resourceType = Resource.Petal;
    }
}
