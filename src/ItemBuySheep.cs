/*
 * Sells a new sheep from the shop. OnRefresh rescales the HappyStars price from the flock size.
 * CanBeBought and ShowGreyscaledInShop add flock limits to the base checks. ActivateItem builds a
 * spawn delegate that BuyItem runs on purchase, and chains the caller's success and fail callbacks
 * around it. Once TutorialRollSheep is finished the spawn is a baby that drops in through
 * StateLanding; before that it is a full sheep.
 */
using System;
using UnityEngine;

public class ItemBuySheep : ItemPlaceable
{
    public override void OnRefresh()
    {
        base.OnRefresh();
        for (int i = 0; i < itemPrice.Count; i++)
        {
            // Only the first HappyStars price entry is rewritten; the other price entries keep
            // their set amounts.
            if (itemPrice[i].resource == Resource.HappyStars)
            {
                int numSheep = GlobalGameObjects.FlockManager.mSheeps.Count;
                // The price grows by 5 for each sheep beyond the first and is held between the
                // sheep count and the highest resource tier. For example, 4 sheep give (4-1)*5 =
                // 15, and 1 sheep gives 0, which is raised to the minimum of 1.
                itemPrice[i].amount = Mathf.Clamp((numSheep - 1) * 5, numSheep, GlobalGameObjects.ResourceManager.GetHighestResourceTier());
                break;
            }
        }

        // Listeners are notified after every refresh, even when no HappyStars entry was found.
        if (OnPriceChanged != null)
            OnPriceChanged();
    }

    public override void ActivateItem(InputHandler target, System.Action successCallback, System.Action failCallback)
    {
        if (itemType == ShopItem.ShopItemType.kTypePlaceableItem)
        {
            if (CanBeBought())
            {
                Vector3 targetPosition = target.transform.position; //grab this before we do anything, for it may be very important lateron in our design process

                // Returns 1 when a sheep was spawned and 0 otherwise. Both tutorial steps are
                // marked finished only after a successful spawn, with the checkmark placed above
                // the spawn point.
                ShopItemSuccess onSuccess = new ShopItemSuccess( () =>
                {
                    TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
                    GameObject sheepitem = null;

                    if (tutorialSystem.IsTutorialFinished<TutorialRollSheep>())
                    {
                        //spawn baaaby sheep
                        sheepitem = GlobalGameObjects.SheepSpawner.SpawnBaby(targetPosition);
                        // If the baby spawn fails, control falls through to return 0; the
                        // full-sheep spawn is not tried instead.
                        if (sheepitem != null)
                        {
                            var stateMachine = sheepitem.GetComponent<SheepStateMachine>();
                            if (stateMachine != null)
                            {
                                stateMachine.ForceState(sheepitem.AddComponent<StateLanding>());
                            }
                            tutorialSystem.FinishTutorial<TutorialShop>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);
                            tutorialSystem.FinishTutorial<TutorialMoreSheep>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);
                            return 1;
                        }

                    }
                    else if (GlobalGameObjects.SheepSpawner.SpawnSheep(targetPosition, true) != null)
                    {
                        tutorialSystem.FinishTutorial<TutorialShop>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);
                        tutorialSystem.FinishTutorial<TutorialMoreSheep>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);
                        return 1;
                    }

                    //fails somewhere, spawn failed!
                    return 0;
                });

                // successCallback and the analytics event run after onSuccess whatever it
                // returned, so they also fire when the spawn gave 0. The spawn result is passed on
                // to BuyItem.
                BuyItem(new ShopItemSuccess( () =>
                {
                    int result = onSuccess();
                    if (successCallback != null)
                    {
                        successCallback();
                    }
                    GoogleAnalyticsHandler.LogEvent("NEW_SHEEP", "purchased in shop", 0);
                    return result;
                }), new System.Action(() =>
                {
                    if (failCallback != null)
                    {
                        failCallback();
                    }
                }), false, target.gameObject);
            }

            else
            {
                if (failCallback != null)
                {
                    failCallback();
                }
            }
        }
    }

    public override bool ShowGreyscaledInShop()
    {
        if (base.ShowGreyscaledInShop())
        {
            return true;
        }

        // The item is greyed out once the flock has reached the sheep limit of the largest
        // pasture.
        return GlobalGameObjects.FlockManager.mSheeps.Count >= GlobalGameObjects.PastureLimitter.GetNumberOfMaxSheepForMaxPasture();
    }

    /// <summary>
    /// Besides refusing the purchase, this shows the too-many-sheep popup every time
    /// IsNewSheepAllowed is false, so calling it has a visible side effect.
    /// </summary>
    public override bool CanBeBought()
    {
        if (!base.CanBeBought())
        {
            return false;
        }

        if (GlobalGameObjects.FlockManager.IsNewSheepAllowed())
        {
            return true;
        }
        else
        {
            GlobalGameObjects.FlockManager.ShowTooManySheepPopup();
            return false;
        }
    }
}
