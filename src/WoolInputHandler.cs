/*
 * Resource handler that marks its object as wool, setting the type before the base start-up runs.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CollectableObjects/WoolInputHandler")]
public class WoolInputHandler : ResourceInputHandler
{
    protected override void Start()
    {
        resourceType = Resource.Wool;
        base.Start();
    }
}
