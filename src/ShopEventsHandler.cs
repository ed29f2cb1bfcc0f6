/*
 * Reacts to store plugin events by logging analytics for purchases, cancellations and failures,
 * and by turning completed purchases into game state. Successful and restored purchases go through
 * HandleSuccessfulPurchase. It asks the store to consume biomass products and unlocks active
 * premium weapons. Biomass is credited only when the consume succeeds: OnConsumeSuccessful adds
 * it, saves storage and broadcasts BIOMASS_PURCHASED. A failed consume schedules a retry after
 * five seconds. Handlers are attached in OnEnable and detached in OnDisable, so events raised
 * while the component is disabled are not handled.
 */
using System.Collections;
using ZenmeNix;
using UnityEngine;

public class ShopEventsHandler : MonoBehaviour
{
	private string LogPrefix
	{
		get { return "[ShopEventsHandler] "; }
	}

	/// <summary>
	/// Handle of the pending retry coroutine, kept so that a new consume failure restarts the wait
	/// instead of stacking a second retry.
	/// </summary>
	private Coroutine retryConsumption;

	/// <summary>
	/// Waits the given number of seconds, then asks the store plugin to retry consuming purchased
	/// products.
	/// </summary>
	private IEnumerator RetryConsumption(float delay)
	{
		Debug.LogWarning(string.Format("{0}RetryConsumption, awaiting {1} seconds to retry consumption of purchased products", LogPrefix, delay));
		yield return StartCoroutine(Helpers.PauseForSeconds(delay));
		StorePlugin.Instance.RetryConsumption();
		Debug.LogWarning(LogPrefix + "RetryConsumption, retry consumption started");
	}

	private void HandleSuccessfulPurchase(string productId)
	{
		var item = Reference.storage.GetShopItemDetail(productId);
		
		// Only consumable items whose shop id contains "biomass_" are consumed here; the biomass
		// itself is credited later, when the consume-success event fires.
		if(item.consumable && item.shopId.Contains("biomass_"))
		{
			StorePlugin.Instance.ConsumeProduct(productId);
		}
		
		// A non-consumable premium weapon is unlocked only if storage finds the weapon, its
		// receiving type is PREMIUM and it is active.
		if(!item.consumable && item.shopId.Contains("premium_weapon_"))
		{
			if(Reference.storage != null)
			{
				var weapon = Reference.storage.GetWeaponDetailByShopId(item.shopId);

				if(weapon != null 
					&& weapon.typeOfReceining == StorageProperty.WeaponDetail.TypeOfReceining.PREMIUM 
					&& weapon.isActive)
				{
					Reference.storage.SetHaveWeapons(weapon.weapon, true);
				}
			}
		}
	}

	private void OnEnable()
	{
		D.Log(LogPrefix + "OnEnable");
		StorePlugin.PurchaseSuccessfulEvent += OnPurchaseSuccessful;
		StorePlugin.PurchaseCanceledEvent += OnPurchaseCanceled;
		StorePlugin.PurchaseFailedEvent += OnPurchaseFailed;
		StorePlugin.PurchaseRestoredEvent += OnPurchaseRestored;
		StorePlugin.ConsumeSuccessfulEvent += OnConsumeSuccessful;
		StorePlugin.ConsumeFailedEvent += OnConsumeFailed;
	}

	private void OnDisable()
	{
		D.Log(LogPrefix + "OnDisable");
		StorePlugin.PurchaseSuccessfulEvent -= OnPurchaseSuccessful;
		StorePlugin.PurchaseCanceledEvent -= OnPurchaseCanceled;
		StorePlugin.PurchaseFailedEvent -= OnPurchaseFailed;
		StorePlugin.PurchaseRestoredEvent -= OnPurchaseRestored;
		StorePlugin.ConsumeSuccessfulEvent -= OnConsumeSuccessful;
		StorePlugin.ConsumeFailedEvent -= OnConsumeFailed;
	}

	private void OnPurchaseSuccessful(string productId)
	{
		D.Log(LogPrefix + "OnPurchaseSuccessful, productId = " + productId);

		var product = StorePlugin.Instance.GetProduct(productId);

		// A compromised purchase is logged as invalidated and skips item and transaction
		// analytics, but it still reaches HandleSuccessfulPurchase; OnConsumeSuccessful later
		// refuses to credit it.
		if(StorePlugin.Instance.IsPurchaseCompromised(productId))
		{
			AnalyticsPlugin.LogEvent("Purchases", "Purchase Invalidated", product.ProductId, 0);
		}
		else
		{
			AnalyticsPlugin.LogEvent("Purchases", "Purchase Successful", product.ProductId, 0);
			AnalyticsPlugin.LogItem(product.Purchase.OrderId, product.Title, product.ProductId, "Biomass", (double)product.Price, 1, product.CurrencyCode);
			AnalyticsPlugin.LogTransaction(product.Purchase.OrderId, string.Format("Clone Factory ({0}) v{1}", DeviceTools.GetBundleIdentifier(), DeviceTools.GetBundleVersion()), (double)product.Price, 0, 0, product.CurrencyCode);
		}

		HandleSuccessfulPurchase(productId);
	}

	private void OnPurchaseCanceled(string productId)
	{
		D.Log(LogPrefix + "OnPurchaseCanceled");
		AnalyticsPlugin.LogEvent("Purchases", "Purchase Canceled", productId, 0);
	}

	private void OnPurchaseFailed(string productId)
	{
		D.Log(LogPrefix + "OnPurchaseFailed");
		AnalyticsPlugin.LogEvent("Purchases", "Purchase Failed", productId, 0);
	}

	private void OnPurchaseRestored(string productId)
	{
		D.Log(LogPrefix + "OnPurchaseRestored, productId = " + productId);
		// Restores take the same path as new purchases, so restored premium weapons are unlocked
		// again and restored biomass items are sent for consumption.
		HandleSuccessfulPurchase(productId);
	}

	private void OnConsumeSuccessful(string productId)
	{
		D.Log(LogPrefix + "OnConsumeSuccessful, productId = " + productId);

		if(StorePlugin.Instance.IsPurchaseCompromised(productId))
		{
			return;
		}

		if(Reference.storage != null)
		{
			D.Log(LogPrefix + "OnConsumeSuccessful, biomass before purchase = " + Reference.storage.biomassa);
			// The shop item's cost is the amount of biomass granted: 500 biomass plus a cost of
			// 1000 gives 1500, which is saved straight away.
			var cost = Reference.storage.GetShopItemDetail(productId).cost;
			Reference.storage.biomassa += cost;
			Reference.storage.Save();
			D.Log(string.Format("{0}OnConsumeSuccessful, biomass after purchase = {1}, biomass added = {2}", LogPrefix, Reference.storage.biomassa, cost));
		}
		else
		{
			D.LogWarning(LogPrefix + "OnConsumeSuccessful, biomass not added because no StorageProperty object on the scene");
		}

		if(Reference.mess != null)
		{
			Reference.mess.Send(GameEvent.BIOMASS_PURCHASED);
		}
		else
		{
			D.LogWarning(LogPrefix + "OnConsumeSuccessful, BIOMASS_PURCHASED event not fired because no MessageManager object on the scene");
		}
	}

	private void OnConsumeFailed()
	{
		D.Log(LogPrefix + "OnConsumeFailed");

		if(retryConsumption != null)
		{
			StopCoroutine(retryConsumption);
		}

		// Any earlier pending retry was stopped just above, so only one five-second retry is
		// waiting at a time.
		retryConsumption = StartCoroutine(RetryConsumption(5f));
	}
}
