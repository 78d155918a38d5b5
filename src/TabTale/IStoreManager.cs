/*
 * Declares a store contract whose purchases complete asynchronously as RSG promises yielding a
 * BuyItemResult.
 */
using UnityEngine;
using RSG;

namespace TabTale
{
	public interface IStoreManager
	{
		IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.Real);

		IPromise<BuyItemResult> BuyItemGroup(string itemGroupId);

		/// <summary>
		/// Defaults to real currency, matching BuyItem.
		/// </summary>
		bool AnyItemAvailableToBuy(CurrencyType currencyType = CurrencyType.Real);
	}
}
