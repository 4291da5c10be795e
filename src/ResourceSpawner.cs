/*
 * Adds tutorial hooks to the generic item spawner. Before a harvest is allowed, wood shows its
 * tutorial and petals stay blocked while the pick-flowers tutorial is pending. After a harvest,
 * the matching wood or flower tutorial is finished with a checkmark at the plant.
 */
using UnityEngine;

public class ResourceSpawner : ItemSpawner
{
    public override void AllowResourceHarvest()
    {
        bool allowHarvest = true;

        TutorialSystem tSystem = TutorialSystem.GetInstance();
        switch(itemType)
        {
        case ObjectPool.ObjectType.kDefaultResourceWood:
            tSystem.ShowTutorial<TutorialWood>(gameObject);
            break;
        case ObjectPool.ObjectType.kDefaultResourcePetal:
            var flowerState = tSystem.GetTutorialState<TutorialPickFlowers>();
            // Petal harvest is withheld while the pick-flowers tutorial is available or
            // highlighted.
            if (flowerState == Tutorial.TutorialState.kStateAvailable || flowerState == Tutorial.TutorialState.kStateHighlight)
            {
                allowHarvest = false;
            }
            break;
        }

        if(allowHarvest)
            base.AllowResourceHarvest();
    }

    /// <summary>
    /// actions to take when a resource has been harvested 
    /// </summary>
    override protected void OnResourceHarvested()
    {
        // The base harvest handling runs before the tutorial is finished.
        base.OnResourceHarvested();

        TutorialSystem tSystem = TutorialSystem.GetInstance();
        switch(itemType)
        {
        case ObjectPool.ObjectType.kDefaultResourceWood:
            tSystem.FinishTutorial<TutorialWood>(0, false, transform.position + Checkmark.OFFSET_PLANT);
            break;
        case ObjectPool.ObjectType.kDefaultResourcePetal:
            tSystem.FinishTutorial<TutorialPickFlowers>(0, false, transform.position + Checkmark.OFFSET_PLANT);
            break;
        }
    }
}
