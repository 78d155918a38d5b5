// Stand-in for the publisher SDK's store/billing (TabTale store, CurrencyType, BuyItemResult): every purchase answers unpaid.
using System.Collections.Generic;
using RSG;

namespace TabTale
{
    public enum CurrencyType
    {
        Real,
        Virtual,
    }

    public class BuyItemResult
    {
        public string itemId;
        public bool success;
        public bool cancelled;
    }

    /// <summary>
    /// A store that sells nothing: BuyItem resolves at once as cancelled, not bought. An item
    /// counts as purchased only after <see cref="MarkPurchasedForTest"/>. The game wraps this in
    /// its own IStoreManager.
    /// </summary>
    public class StoreService
    {
        private static readonly HashSet<string> purchasedForTest = new HashSet<string>();

        public bool IsPurchased(string itemId)
        {
            return itemId != null && purchasedForTest.Contains(itemId);
        }

        public IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.Real)
        {
            return Unpaid(itemId);
        }

        public IPromise<BuyItemResult> BuyItemGroup(string itemGroupId)
        {
            return Unpaid(itemGroupId);
        }

        /// <summary>True: the store is open, though every purchase answers unpaid.</summary>
        public bool AnyItemAvailableToBuy(CurrencyType currencyType = CurrencyType.Real)
        {
            return true;
        }

        /// <summary>Marks an item bought. Only a test's own call may use it (never start/, src/ or a setting).</summary>
        public static void MarkPurchasedForTest(string itemId)
        {
            if (itemId != null)
            {
                purchasedForTest.Add(itemId);
            }
        }

        /// <summary>Forgets every item a test marked bought.</summary>
        public static void ClearPurchasesForTest()
        {
            purchasedForTest.Clear();
        }

        private static IPromise<BuyItemResult> Unpaid(string itemId)
        {
            var result = new BuyItemResult { itemId = itemId, success = false, cancelled = true };
            return Promise<BuyItemResult>.Resolved(result);
        }
    }
}
