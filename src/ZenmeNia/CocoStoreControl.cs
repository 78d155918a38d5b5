using System;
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
        private StoreService m_StoreService;

        [Inject]
        public CocoStoreUpdateStateSignal updateStateSignal { get; set; }

        /// <summary>The billing service: the bound StoreService, else an own one.</summary>
        public StoreService StoreService
        {
            get
            {
                if (m_StoreService == null)
                {
                    m_StoreService = CocoPlay.CocoRoot.HasBinding<StoreService>()
                        ? CocoPlay.CocoRoot.GetInstance<StoreService>()
                        : new StoreService();
                }
                return m_StoreService;
            }
            set { m_StoreService = value; }
        }

        /// <summary>The product id under which a store id is sold.</summary>
        public static string GetProductId(CocoStoreID storeID)
        {
            return storeID.ToString();
        }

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
            return StoreService.IsPurchased(GetProductId(storeID));
        }

        /// <summary>Raises the update-state signal (after a purchase, or when a test changed what is bought).</summary>
        public void NotifyStateChanged()
        {
            CocoStoreUpdateStateSignal signal = updateStateSignal;
            if (signal == null && CocoPlay.CocoRoot.HasBinding<CocoStoreUpdateStateSignal>())
            {
                signal = CocoPlay.CocoRoot.GetInstance<CocoStoreUpdateStateSignal>();
            }
            signal?.Dispatch();
        }
    }
}
