using System.Collections.Generic;
using UnityEngine;
using galrerel;

/// <summary>
/// The game's side of in-app purchases: the shop's products, the one request that may be pending
/// at a time, and what a bought product gives. It asks the billing service and tells its observers
/// the answers, which come back through InAppPurchaseDelegate.
/// </summary>
public class InAppPurchaseManager : MonoBehaviour
{
    private const string MODULE_IDENTIFIER = "IAP_Android";

    private List<InAppPurchaseData.ItemData> mItems = new List<InAppPurchaseData.ItemData>()
    {
        new InAppPurchaseData.ItemData(InAppPurchaseData.Identifier.kGemPackage01, "billingmanager.consumable.item.0", 25),
        new InAppPurchaseData.ItemData(InAppPurchaseData.Identifier.kGemPackage02, "billingmanager.consumable.item.1", 60),
        new InAppPurchaseData.ItemData(InAppPurchaseData.Identifier.kGemPackage03, "billingmanager.consumable.item.2", 130),
        new InAppPurchaseData.ItemData(InAppPurchaseData.Identifier.kGemPackage04, "billingmanager.consumable.item.3", 280),
        new InAppPurchaseData.ItemData(InAppPurchaseData.Identifier.kGemPackage05, "billingmanager.consumable.item.4", 600),
        new InAppPurchaseData.ItemData(InAppPurchaseData.Identifier.kRemoveAds, "billingmanager.managed.item.0", 0)
    };

    private List<IPurchaseObserver> mObservers = new List<IPurchaseObserver>();

    private InAppPurchaseData.Identifier mCurrentRequest = InAppPurchaseData.Identifier.kInvalid;

    public void AddObserver(IPurchaseObserver observer)
    {
        if (!mObservers.Contains(observer))
        {
            mObservers.Add(observer);
        }
    }

    public void RemoveObserver(IPurchaseObserver observer)
    {
        mObservers.Remove(observer);
    }

    /// <summary>
    /// Null for kInvalid and kRestoreTransactions, which are no products.
    /// </summary>
    public InAppPurchaseData.ItemData GetItemData(InAppPurchaseData.Identifier identifier)
    {
        return mItems.Find(item => item.identifier == identifier);
    }

    /// <summary>
    /// kInvalid while no request is pending.
    /// </summary>
    public InAppPurchaseData.Identifier GetCurrentRequestIdentifier()
    {
        return mCurrentRequest;
    }

    public bool HasPendingPurchaseRequest()
    {
        return mCurrentRequest != InAppPurchaseData.Identifier.kInvalid;
    }

    public bool IsRestoreTransactionAvailable()
    {
        return BillingManager.Instance.IsRestoreTransactionsAvailable(MODULE_IDENTIFIER);
    }

    /// <summary>
    /// The store's prices arrive later; observers hear of them through OnItemInformationUpdated.
    /// </summary>
    public void UpdateItemInformation()
    {
        BillingManager.Instance.RequestItemInformation(MODULE_IDENTIFIER);
    }

    /// <summary>
    /// The request stays pending until the store answers; callers check HasPendingPurchaseRequest
    /// first.
    /// </summary>
    public void RequestPurchase(InAppPurchaseData.Identifier identifier)
    {
        mCurrentRequest = identifier;
        if (identifier == InAppPurchaseData.Identifier.kRestoreTransactions)
        {
            BillingManager.Instance.RestoreTransactions(MODULE_IDENTIFIER);
        }
        else
        {
            BillingManager.Instance.RequestPurchase(GetProductIdentifier(GetItemData(identifier)), MODULE_IDENTIFIER);
        }
    }

    public void OnItemInformationReceived(string productIdentifier, string price)
    {
        InAppPurchaseData.ItemData item = GetItemDataByProduct(productIdentifier);
        if (item != null)
        {
            item.price = price;
        }

        List<IPurchaseObserver> observers = new List<IPurchaseObserver>(mObservers);
        for (int i = 0; i < observers.Count; i++)
        {
            observers[i].OnItemInformationUpdated();
        }
    }

    /// <summary>
    /// During a restore each restored product arrives here before the restore itself ends, so only
    /// the product that was requested ends the pending request.
    /// </summary>
    public void OnPurchaseSucceeded(string productIdentifier)
    {
        InAppPurchaseData.ItemData item = GetItemDataByProduct(productIdentifier);
        if (item.identifier == InAppPurchaseData.Identifier.kRemoveAds)
        {
            Config.OnRemoveAdsSucceeded();
        }
        else
        {
            GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, item.amount);
            MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, item.amount, galrerel.Language.Get("T_INAPP_THANKS"));
        }

        if (mCurrentRequest == item.identifier)
        {
            mCurrentRequest = InAppPurchaseData.Identifier.kInvalid;
            List<IPurchaseObserver> observers = new List<IPurchaseObserver>(mObservers);
            for (int i = 0; i < observers.Count; i++)
            {
                observers[i].OnPurchaseSuccess();
            }
        }
    }

    public void OnPurchaseFailed(string productIdentifier)
    {
        mCurrentRequest = InAppPurchaseData.Identifier.kInvalid;
        MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(false, 0, galrerel.Language.Get("T_INAPP_FAILED"));

        List<IPurchaseObserver> observers = new List<IPurchaseObserver>(mObservers);
        for (int i = 0; i < observers.Count; i++)
        {
            observers[i].OnPurchaseFailure();
        }
    }

    public void OnTransactionsRestored()
    {
        mCurrentRequest = InAppPurchaseData.Identifier.kInvalid;

        List<IPurchaseObserver> observers = new List<IPurchaseObserver>(mObservers);
        for (int i = 0; i < observers.Count; i++)
        {
            observers[i].OnPurchaseSuccess();
        }
    }

    private string GetProductIdentifier(InAppPurchaseData.ItemData item)
    {
        return BillingManager.Instance.GetModule(MODULE_IDENTIFIER).BackendData[item.productKey];
    }

    private InAppPurchaseData.ItemData GetItemDataByProduct(string productIdentifier)
    {
        return mItems.Find(item => GetProductIdentifier(item) == productIdentifier);
    }
}
