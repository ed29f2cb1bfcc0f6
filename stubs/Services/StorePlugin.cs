// Stand-in for the game platform's StorePlugin/StoreProduct billing plug-in (Google Play billing): no store is reachable, so every purchase is cancelled (unpaid) unless a test sets StorePlugin.TestPays; purchases carry a signature that IsPurchaseCompromised really checks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZenmeNix
{
	public class StorePurchase
	{
		public string OrderId { get; internal set; }
		public string ProductId { get; internal set; }
		public string PurchaseToken { get; internal set; }
		public long PurchaseTime { get; internal set; }
		public int PurchaseState { get; internal set; }
		/// <summary>The purchase data as the store sent it, and the store's signature of it.</summary>
		public string OriginalJson { get; set; }
		public string Signature { get; set; }
		public bool Consumed { get; internal set; }

		public override string ToString() { return string.Format("StorePurchase: orderId = {0}, productId = {1}, state = {2}, consumed = {3}", OrderId, ProductId, PurchaseState, Consumed); }
	}

	public class StoreProduct
	{
		public StoreProduct(string productId, string title, decimal price, string currencyCode)
		{
			ProductId = productId;
			Title = title ?? productId;
			Price = price;
			CurrencyCode = currencyCode ?? string.Empty;
		}

		public string ProductId { get; private set; }
		public string Title { get; set; }
		public decimal Price { get; set; }
		public string CurrencyCode { get; set; }

		public string FormattedPrice
		{
			get { return string.IsNullOrEmpty(CurrencyCode) ? Price.ToString("0.00", CultureInfo.CurrentCulture) : Price.ToString("0.00", CultureInfo.CurrentCulture) + " " + CurrencyCode; }
		}

		/// <summary>The latest purchase of the product (null when it was never bought).</summary>
		public StorePurchase Purchase { get; internal set; }

		public override string ToString() { return string.Format("StoreProduct: {0} '{1}' {2}", ProductId, Title, FormattedPrice); }
	}

	public class StorePlugin
	{
		/// <summary>An event that takes handlers with the product id (Action&lt;string&gt;) and handlers without arguments (Action); raising it calls both.</summary>
		public sealed class ProductEvent
		{
			Action<string> _withId;
			Action _plain;

			public static ProductEvent operator +(ProductEvent e, Action<string> handler)
			{
				e = e ?? new ProductEvent();
				e._withId += handler;
				return e;
			}

			public static ProductEvent operator +(ProductEvent e, Action handler)
			{
				e = e ?? new ProductEvent();
				e._plain += handler;
				return e;
			}

			public static ProductEvent operator -(ProductEvent e, Action<string> handler)
			{
				if (e != null) e._withId -= handler;
				return e;
			}

			public static ProductEvent operator -(ProductEvent e, Action handler)
			{
				if (e != null) e._plain -= handler;
				return e;
			}

			internal void Raise(string productId)
			{
				if (_withId != null) _withId(productId);
				if (_plain != null) _plain();
			}
		}

		static StorePlugin _instance;
		static ProductEvent _canceled = new ProductEvent();
		static ProductEvent _failed = new ProductEvent();

		// The store's signing key, made once per run; only the store knows it.
		readonly byte[] _signingKey = RandomNumberGenerator.GetBytes(32);
		readonly Dictionary<string, StoreProduct> _products = new Dictionary<string, StoreProduct>();
		readonly HashSet<string> _consumeRequested = new HashSet<string>();
		int _orderNumber;

		public static StorePlugin Instance
		{
			get
			{
				if (_instance == null) _instance = new StorePlugin();
				return _instance;
			}
		}

		/// <summary>Stand-in switch for tests only: when true, purchases are paid (and succeed) instead of being cancelled.</summary>
		public static bool TestPays { get; set; }

		public static event Action<string> PurchaseSuccessfulEvent;
		public static event Action<string> PurchaseRestoredEvent;
		public static event Action<string> ConsumeSuccessfulEvent;
		public static event Action ConsumeFailedEvent;

		public static ProductEvent PurchaseCanceledEvent
		{
			get { return _canceled; }
			set { _canceled = value ?? new ProductEvent(); }
		}

		public static ProductEvent PurchaseFailedEvent
		{
			get { return _failed; }
			set { _failed = value ?? new ProductEvent(); }
		}

		/// <summary>The product with that id; an id not in the catalogue yet is listed with price 0 in the local currency. Null for an empty id.</summary>
		public StoreProduct GetProduct(string productId)
		{
			if (string.IsNullOrEmpty(productId)) return null;
			StoreProduct product;
			if (!_products.TryGetValue(productId, out product))
			{
				// The currency of the machine's region (none when the machine has no locale set).
				string currency = string.Empty;
				try
				{
					if (!string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name)) currency = new RegionInfo(CultureInfo.CurrentCulture.Name).ISOCurrencySymbol;
				}
				catch (Exception)
				{
				}
				product = new StoreProduct(productId, productId, 0m, currency);
				_products.Add(productId, product);
			}
			return product;
		}

		/// <summary>Starts a purchase; on the next frame it is cancelled (PurchaseCanceledEvent), or, when a test set TestPays, paid (PurchaseSuccessfulEvent; PurchaseFailedEvent when an earlier purchase of it is not consumed).</summary>
		public void PurchaseProduct(string productId)
		{
			var product = GetProduct(productId);
			UnityEngine.Debug.Log("[StorePlugin] PurchaseProduct " + productId);
			StandInFrameQueue.Next(() =>
			{
				if (product == null)
				{
					PurchaseFailedEvent.Raise(productId);
					return;
				}
				if (!TestPays)
				{
					UnityEngine.Debug.Log("[StorePlugin] purchase cancelled: " + productId);
					PurchaseCanceledEvent.Raise(productId);
					return;
				}
				if (product.Purchase != null && !product.Purchase.Consumed)
				{
					// Google Play refuses to sell an item that is owned and not consumed.
					UnityEngine.Debug.Log("[StorePlugin] purchase failed, item already owned: " + productId);
					PurchaseFailedEvent.Raise(productId);
					return;
				}
				product.Purchase = _MakePurchase(productId);
				UnityEngine.Debug.Log("[StorePlugin] purchase paid: " + product.Purchase);
				if (PurchaseSuccessfulEvent != null) PurchaseSuccessfulEvent(productId);
			});
		}

		/// <summary>Consumes the bought product on the next frame: ConsumeSuccessfulEvent when there is an unconsumed purchase of it, otherwise ConsumeFailedEvent.</summary>
		public void ConsumeProduct(string productId)
		{
			_consumeRequested.Add(productId ?? string.Empty);
			StandInFrameQueue.Next(() => _Consume(productId));
		}

		/// <summary>Consumes again every purchase whose consumption was asked for but has not happened.</summary>
		public void RetryConsumption()
		{
			foreach (var productId in _consumeRequested.ToArray()) ConsumeProduct(productId);
		}

		void _Consume(string productId)
		{
			StoreProduct product;
			if (productId != null && _products.TryGetValue(productId, out product) && product.Purchase != null && !product.Purchase.Consumed)
			{
				product.Purchase.Consumed = true;
				_consumeRequested.Remove(productId);
				if (ConsumeSuccessfulEvent != null) ConsumeSuccessfulEvent(productId);
			}
			else
			{
				_consumeRequested.Remove(productId ?? string.Empty);
				if (ConsumeFailedEvent != null) ConsumeFailedEvent();
			}
		}

		/// <summary>True unless the product has a purchase whose data names this product, is in the purchased state and carries the store's valid signature.</summary>
		public bool IsPurchaseCompromised(string productId)
		{
			StoreProduct product;
			if (string.IsNullOrEmpty(productId) || !_products.TryGetValue(productId, out product)) return true;
			var purchase = product.Purchase;
			if (purchase == null || string.IsNullOrEmpty(purchase.OriginalJson) || string.IsNullOrEmpty(purchase.Signature)) return true;
			byte[] given;
			try { given = Convert.FromBase64String(purchase.Signature); } catch (FormatException) { return true; }
			if (!CryptographicOperations.FixedTimeEquals(given, _Sign(purchase.OriginalJson))) return true;
			if (!purchase.OriginalJson.Contains("\"productId\":\"" + productId + "\"")) return true;
			if (!purchase.OriginalJson.Contains("\"purchaseState\":0")) return true;
			return false;
		}

		StorePurchase _MakePurchase(string productId)
		{
			_orderNumber++;
			var time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			var purchase = new StorePurchase
			{
				OrderId = string.Format("LOCAL.{0:0000}-{1}", _orderNumber, Guid.NewGuid().ToString("N").Substring(0, 12)),
				ProductId = productId,
				PurchaseTime = time,
				PurchaseState = 0,
				PurchaseToken = Guid.NewGuid().ToString("N"),
			};
			purchase.OriginalJson = string.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseTime\":{2},\"purchaseState\":0,\"purchaseToken\":\"{3}\"}}",
				purchase.OrderId, productId, time, purchase.PurchaseToken);
			purchase.Signature = Convert.ToBase64String(_Sign(purchase.OriginalJson));
			return purchase;
		}

		byte[] _Sign(string data)
		{
			using (var hmac = new HMACSHA256(_signingKey))
			{
				return hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
			}
		}
	}
}
