/// <summary>
/// The products of the in-app shop: five gem packages and the removal of ads. Restoring earlier
/// purchases is requested like a product but is none.
/// </summary>
public class InAppPurchaseData
{
    public enum Identifier
    {
        kInvalid,
        kGemPackage01,
        kGemPackage02,
        kGemPackage03,
        kGemPackage04,
        kGemPackage05,
        kRemoveAds,
        kRestoreTransactions
    }

    public class ItemData
    {
        public ItemData(Identifier identifier, string productKey, int amount)
        {
            this.identifier = identifier;
            this.productKey = productKey;
            this.amount = amount;
        }

        public Identifier identifier;

        /// <summary>
        /// The key of the billing module's backend data that holds the product's store identifier.
        /// </summary>
        public string productKey;

        /// <summary>
        /// Gems the product gives; 0 for the removal of ads.
        /// </summary>
        public int amount;

        /// <summary>
        /// The price as the store writes it, empty until the store has named it.
        /// </summary>
        public string price = string.Empty;
    }
}
