/*
 * Each callback passes its arguments, except the module identifier, to
 * GlobalGameObjects.InAppPurchaseManager, which records prices, grants gems or ad removal, ends
 * the pending request and notifies its observers.
 */
using galrerel;

/// <summary>
/// Hands the billing service's answers to the game's InAppPurchaseManager.
/// </summary>
public class InAppPurchaseDelegate : BillingManager.Delegate
{
	public void OnItemInformationReceived(string moduleIdentifier, string productIdentifier, string price)
	{
		// A price for a product outside the manager's list is dropped there, but observers are
		// still notified.
		GlobalGameObjects.InAppPurchaseManager.OnItemInformationReceived(productIdentifier, price);
	}

	public void OnPurchaseSucceeded(string moduleIdentifier, string productIdentifier)
	{
		GlobalGameObjects.InAppPurchaseManager.OnPurchaseSucceeded(productIdentifier);
	}

	public void OnPurchaseFailed(string moduleIdentifier, string productIdentifier)
	{
		GlobalGameObjects.InAppPurchaseManager.OnPurchaseFailed(productIdentifier);
	}

	public void OnTransactionsRestored(string moduleIdentifier)
	{
		GlobalGameObjects.InAppPurchaseManager.OnTransactionsRestored();
	}
}
