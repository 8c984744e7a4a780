// Plain stand-in for the OpenIAB (OnePF) billing plugin, whose store service can't be had here.
// It answers unpaid: a purchase raises purchaseFailedEvent unless a test has called
// OpenIAB.SetTestPays(true); an unmapped sku always fails. No licence key is made or checked.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING }
    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public int checkInventoryTimeoutMs = 10000;
        public int discoveryTimeoutMs = 5000;
        public bool checkInventory = true;
        public OptionsVerifyMode verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public string[] prefferedStoreNames = new string[0];
        public string[] availableStoreNames = new string[0];
        public SearchStrategy storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
    }

    public class Purchase
    {
        public string Sku { get; set; }
        public string OrderId { get; set; }
        public string DeveloperPayload { get; set; }
        public string AppstoreName { get; set; }

        public override string ToString()
        {
            return "SKU:" + Sku + ";OrderId:" + OrderId + ";DeveloperPayload:" + DeveloperPayload + ";Store:" + AppstoreName;
        }
    }

    /// <summary>
    /// This holds nothing. OpenIAB's Inventory carries the owned purchases and the sku details the
    /// store returned.
    /// </summary>
    public class Inventory
    {
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public static class OpenIABEventManager
    {
#pragma warning disable CS0067 // some events are never raised by this stand-in
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> transactionRestoredEvent;
#pragma warning restore CS0067

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void PurchaseSucceeded(Purchase p) { purchaseSucceededEvent?.Invoke(p); }
        internal static void PurchaseFailed(int code, string message) { purchaseFailedEvent?.Invoke(code, message); }
        internal static void ConsumeSucceeded(Purchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
    }

    public static class OpenIAB
    {
        /// <summary>Failure codes passed to purchaseFailedEvent (Google Play's response codes).</summary>
        public const int ResultUserCanceled = 1, ResultItemUnavailable = 4;

        private static readonly object gate = new object();
        // sku -> (store name -> store sku)
        private static readonly Dictionary<string, Dictionary<string, string>> skus = new Dictionary<string, Dictionary<string, string>>();
        private static bool testPays;
        private static int orderCount;

        /// <summary>Stand-in only: true makes purchases of mapped skus succeed (default false: unpaid).</summary>
        public static void SetTestPays(bool pays) { lock (gate) testPays = pays; }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            lock (gate)
            {
                Dictionary<string, string> stores;
                if (!skus.TryGetValue(sku, out stores)) skus[sku] = stores = new Dictionary<string, string>();
                stores[storeName ?? ""] = storeSku;
            }
        }

        /// <summary>Answers at once with billingSupportedEvent; the options are not checked.</summary>
        public static void init(Options initOptions)
        {
            OpenIABEventManager.BillingSupported();
        }

        /// <summary>Answers at once: purchaseFailedEvent, or purchaseSucceededEvent when paying and mapped.</summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            Purchase bought = null;
            bool mapped, pays;
            lock (gate)
            {
                Dictionary<string, string> stores = null;
                mapped = sku != null && skus.TryGetValue(sku, out stores);
                pays = testPays;
                if (mapped && pays)
                {
                    string store = null;
                    foreach (string s in stores.Keys) { store = s; break; }
                    bought = new Purchase { Sku = sku, OrderId = "standin." + (++orderCount), DeveloperPayload = developerPayload ?? "", AppstoreName = store };
                }
            }
            if (!mapped) OpenIABEventManager.PurchaseFailed(ResultItemUnavailable, "Sku is not mapped: " + sku);
            else if (!pays) OpenIABEventManager.PurchaseFailed(ResultUserCanceled, "Purchase not paid (billing stand-in answers unpaid): " + sku);
            else OpenIABEventManager.PurchaseSucceeded(bought);
        }

        /// <summary>
        /// This always reports success, even for a purchase that was never made or was already
        /// consumed. The real plugin asks the store, and it can raise consumePurchaseFailedEvent.
        /// </summary>
        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.ConsumeSucceeded(purchase);
        }
    }
}
