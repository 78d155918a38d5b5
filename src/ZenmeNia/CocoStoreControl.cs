using TabTale;

namespace ZenmeNia
{
    /// <summary>
    /// The game's view of the store. Each store id is sold under its enum name as product id
    /// ("FullVersion", "Learn", ...). The billing stand-in answers unpaid, so nothing counts as
    /// bought unless a test marked it (StoreService.MarkPurchasedForTest).
    /// FullVersion covers every id; AllItems covers every content id (all but NoAds and FullVersion).
    /// </summary>
    public class CocoStoreControl
    {
        private readonly StoreService m_StoreService = new StoreService();

        public bool IsPurchased(CocoStoreID storeID)
        {
            if (storeID == CocoStoreID.None)
            {
                return false;
            }
            if (IsBought(storeID) || IsBought(CocoStoreID.FullVersion))
            {
                return true;
            }
            if (storeID != CocoStoreID.NoAds && storeID != CocoStoreID.FullVersion)
            {
                return IsBought(CocoStoreID.AllItems);
            }
            return false;
        }

        private bool IsBought(CocoStoreID storeID)
        {
            return m_StoreService.IsPurchased(storeID.ToString());
        }
    }
}
