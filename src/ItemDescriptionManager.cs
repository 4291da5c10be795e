/*
 * Keeps at most one item description on screen: each new display removes the previously registered
 * ones, and moving the shop or changing its open state removes all of them. It subscribes to the
 * two ShopHud events in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDescriptionManager : MonoBehaviour
{
    private List<ItemDescription> mShownDescriptions;
	
    void Start()
    {
        mShownDescriptions = new List<ItemDescription>();
        GlobalGameObjects.ShopHud.shopMoved += RemoveItemDescriptions;
        GlobalGameObjects.ShopHud.shopOpenStateChangedCallback += RemoveItemDescriptions;
    }

    private void RemoveItemDescriptions ()
    {
        for (int i = 0; i < mShownDescriptions.Count; i++)
        {
            if (mShownDescriptions[i] != null)
            {
                mShownDescriptions[i].Remove();
            }
        }
        mShownDescriptions.Clear();
    }

    void OnDestroy()
    {
        ShopHud hud = GlobalGameObjects.ShopHud;
        if (hud != null)
        {
            hud.shopMoved -= RemoveItemDescriptions;
            hud.shopOpenStateChangedCallback -= RemoveItemDescriptions;
        }
    }

    public void OnDisplay(ItemDescription sid)
    {
        // Destroyed descriptions compare equal to null and are skipped. If sid is already listed,
        // it also receives Remove.
        for (int i = 0; i < mShownDescriptions.Count; i++)
        {
            if (mShownDescriptions[i] != null)
            {
                mShownDescriptions[i].Remove();
            }
        }
        mShownDescriptions.Clear();
        mShownDescriptions.Add(sid);
    }
}
