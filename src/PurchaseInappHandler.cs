/*
 * Wraps OpenIAB in-app billing for the Google store in one MonoBehaviour that persists across
 * scenes. Start keeps only the first instance, subscribes handlers to OpenIAB events, maps each
 * SKU to itself for the Google store, and then initializes billing. Callers start a purchase
 * through Purchase (coin packs picked by a cost index) or PurchasePackSpecial (SKU built from a
 * price). Each call stores its callback and arguments in fields and sets OperationID, so only one
 * pending purchase is tracked at a time. On success the purchase is consumed, the callback
 * matching OperationID is invoked, and OperationID is reset; most other events are only logged.
 */
using System.Collections.Generic;
using System.Globalization;
using OnePF;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reached through the static instance; the purchase result comes back asynchronously through
/// OpenIAB events rather than as a return value.
/// </summary>
public class PurchaseInappHandler : MonoBehaviour
{
    public static PurchaseInappHandler instance = null;
    /// <summary>
    /// Carries the shop item, the cost index and the coin count back to the caller of Purchase on
    /// success.
    /// </summary>
    public class IntEvent : UnityEvent<ShopCoinItem, int, int>
    {
    }
    /// <summary>
    /// Selects which stored callback purchaseSucceededEvent invokes: 2 means a coin pack from
    /// Purchase, and any other value takes the PurchasePackSpecial callback.
    /// </summary>
    private byte OperationID;
    /// <summary>
    /// Callback and its three arguments for Purchase; each new call overwrites them, so a second
    /// purchase started before the first completes replaces its callback.
    /// </summary>
    private IntEvent _SaveStateCompleteDelegate;
    /// <summary>
    /// Callback for PurchasePackSpecial, invoked with no arguments.
    /// </summary>
    private UnityEvent _SaveStateCompleteDelegate2;
    private ShopCoinItem _SaveStateCompleteDelegate3;
    private int _SaveStateCompleteDelegate4;
    private int _SaveStateCompleteDelegate5;

    void Start()
    {
        // Unity's bool conversion on an object is false once that object is destroyed, so a
        // destroyed earlier instance does not block this one.
        if (instance)
        {
            // Returning before subscribing keeps a duplicate from adding a second set of handlers
            // that would fire the callbacks twice.
            Destroy(gameObject);
            return;
        }
        instance = this;
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        OpenIABEventManager.restoreSucceededEvent += restoreTransactionSuccessEvent;
        OpenIABEventManager.transactionRestoredEvent += transactionRestoredSuccessEvent;
        // Map market specific skus to common sku name.

        OpenIAB.mapSku("fenvazo_dismounting3d_099", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_099");
        // Each SKU maps to the identical Google SKU, so the names used in purchase calls are the
        // store names.
        OpenIAB.mapSku("fenvazo_dismounting3d_299", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_299");
        OpenIAB.mapSku("fenvazo_dismounting3d_599", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_599");
        OpenIAB.mapSku("fenvazo_dismounting3d_999", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_999");
        OpenIAB.mapSku("fenvazo_dismounting3d_2999", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_2999");
        OpenIAB.mapSku("fenvazo_dismounting3d_4999", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_4999");
        OpenIAB.mapSku("fenvazo_dismounting3d_9999", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_9999");
        OpenIAB.mapSku("fenvazo_dismounting3d_19999", OpenIAB_Android.STORE_GOOGLE, "fenvazo_dismounting3d_19999");

        // Patch SKUs run from 099 to 4999 in steps of 100, then from 5499 to 9999 in steps of 500;
        // PurchasePackSpecial can only buy prices that build one of these names.
        OpenIAB.mapSku("com.fenvazo.patch099", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch099");
        OpenIAB.mapSku("com.fenvazo.patch199", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch199");
        OpenIAB.mapSku("com.fenvazo.patch299", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch299");
        OpenIAB.mapSku("com.fenvazo.patch399", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch399");
        OpenIAB.mapSku("com.fenvazo.patch499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch499");
        OpenIAB.mapSku("com.fenvazo.patch599", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch599");
        OpenIAB.mapSku("com.fenvazo.patch699", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch699");
        OpenIAB.mapSku("com.fenvazo.patch799", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch799");
        OpenIAB.mapSku("com.fenvazo.patch899", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch899");
        OpenIAB.mapSku("com.fenvazo.patch999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch999");
        OpenIAB.mapSku("com.fenvazo.patch1099", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1099");
        OpenIAB.mapSku("com.fenvazo.patch1199", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1199");
        OpenIAB.mapSku("com.fenvazo.patch1299", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1299");
        OpenIAB.mapSku("com.fenvazo.patch1399", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1399");
        OpenIAB.mapSku("com.fenvazo.patch1499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1499");
        OpenIAB.mapSku("com.fenvazo.patch1599", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1599");
        OpenIAB.mapSku("com.fenvazo.patch1699", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1699");
        OpenIAB.mapSku("com.fenvazo.patch1799", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1799");
        OpenIAB.mapSku("com.fenvazo.patch1899", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1899");
        OpenIAB.mapSku("com.fenvazo.patch1999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch1999");
        OpenIAB.mapSku("com.fenvazo.patch2099", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2099");
        OpenIAB.mapSku("com.fenvazo.patch2199", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2199");
        OpenIAB.mapSku("com.fenvazo.patch2299", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2299");
        OpenIAB.mapSku("com.fenvazo.patch2399", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2399");
        OpenIAB.mapSku("com.fenvazo.patch2499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2499");
        OpenIAB.mapSku("com.fenvazo.patch2599", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2599");
        OpenIAB.mapSku("com.fenvazo.patch2699", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2699");
        OpenIAB.mapSku("com.fenvazo.patch2799", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2799");
        OpenIAB.mapSku("com.fenvazo.patch2899", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2899");
        OpenIAB.mapSku("com.fenvazo.patch2999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch2999");
        OpenIAB.mapSku("com.fenvazo.patch3099", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3099");
        OpenIAB.mapSku("com.fenvazo.patch3199", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3199");
        OpenIAB.mapSku("com.fenvazo.patch3299", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3299");
        OpenIAB.mapSku("com.fenvazo.patch3399", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3399");
        OpenIAB.mapSku("com.fenvazo.patch3499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3499");
        OpenIAB.mapSku("com.fenvazo.patch3599", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3599");
        OpenIAB.mapSku("com.fenvazo.patch3699", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3699");
        OpenIAB.mapSku("com.fenvazo.patch3799", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3799");
        OpenIAB.mapSku("com.fenvazo.patch3899", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3899");
        OpenIAB.mapSku("com.fenvazo.patch3999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch3999");
        OpenIAB.mapSku("com.fenvazo.patch4099", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4099");
        OpenIAB.mapSku("com.fenvazo.patch4199", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4199");
        OpenIAB.mapSku("com.fenvazo.patch4299", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4299");
        OpenIAB.mapSku("com.fenvazo.patch4399", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4399");
        OpenIAB.mapSku("com.fenvazo.patch4499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4499");
        OpenIAB.mapSku("com.fenvazo.patch4599", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4599");
        OpenIAB.mapSku("com.fenvazo.patch4699", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4699");
        OpenIAB.mapSku("com.fenvazo.patch4799", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4799");
        OpenIAB.mapSku("com.fenvazo.patch4899", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4899");
        OpenIAB.mapSku("com.fenvazo.patch4999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch4999");
        OpenIAB.mapSku("com.fenvazo.patch5499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch5499");
        OpenIAB.mapSku("com.fenvazo.patch5999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch5999");
        OpenIAB.mapSku("com.fenvazo.patch6499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch6499");
        OpenIAB.mapSku("com.fenvazo.patch6999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch6999");
        OpenIAB.mapSku("com.fenvazo.patch7499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch7499");
        OpenIAB.mapSku("com.fenvazo.patch7999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch7999");
        OpenIAB.mapSku("com.fenvazo.patch8499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch8499");
        OpenIAB.mapSku("com.fenvazo.patch8999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch8999");
        OpenIAB.mapSku("com.fenvazo.patch9499", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch9499");
        OpenIAB.mapSku("com.fenvazo.patch9999", OpenIAB_Android.STORE_GOOGLE, "com.fenvazo.patch9999");

        // Called only after every SKU mapping has been registered.
        InitBilling();

        // Keeps the singleton and its event subscriptions alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private void transactionRestoredSuccessEvent(string tid)
    {
        UnityEngine.Debug.Log("transactionRestoredSuccessEvent " + tid);
    }

    private void restoreTransactionSuccessEvent()
    {
        UnityEngine.Debug.Log("restoreTransactionSuccessEvent");
    }

    /// <summary>
    /// Subscription happens only in Start, so after this runs the instance stops receiving billing
    /// events even if it is enabled again. On a destroyed duplicate these removals are no-ops,
    /// because removing a delegate that was never added leaves the event unchanged.
    /// </summary>
    void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        OpenIABEventManager.restoreSucceededEvent -= restoreTransactionSuccessEvent;
        OpenIABEventManager.transactionRestoredEvent -= transactionRestoredSuccessEvent;
    }

    public void InitBilling()
    {
        //Put your key here:
        string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        // Inventory is not checked at startup (checkInventory false); the timeouts are in
        // milliseconds, 20 s for the inventory check and 10 s for store discovery.
        var options = new Options();
        options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        options.checkInventory = false;
        // VERIFY_EVERYTHING checks purchases against the store key from storeKeys, so the key must
        // belong to the Google store entry.
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.storeKeys = new Dictionary<string, string> {{OpenIAB_Android.STORE_GOOGLE, key}};

        // Only the Google store is allowed or preferred; the search strategy tries the installing
        // store first and then the best match among those allowed.
        options.prefferedStoreNames = new[] {OpenIAB_Android.STORE_GOOGLE};
        options.availableStoreNames = new[] {OpenIAB_Android.STORE_GOOGLE}; 
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
        OpenIAB.init(options);
    }

    /// <summary>
    /// The caller must pass a price with exactly two decimals. For example, 2.99 gives "2" and
    /// "99", which makes com.fenvazo.patch299.
    /// </summary>
    public void PurchasePackSpecial(UnityEvent SaveStateCompleteDelegate, float coin)
    {
        // Marks the pending purchase as a special pack, so success invokes the no-argument
        // callback.
        OperationID=1;
        _SaveStateCompleteDelegate2 = SaveStateCompleteDelegate;

        // InvariantCulture forces '.' as the separator whatever the device locale, and the two
        // halves are joined without it. Example: 0.99 prints "0.99", splits into "0" and "99", and
        // gives com.fenvazo.patch099; 15.99 gives com.fenvazo.patch1599.
        string sku = "com.fenvazo.patch" + coin.ToString(CultureInfo.InvariantCulture).Split('.')[0] + coin.ToString(CultureInfo.InvariantCulture).Split('.')[1] ;


        // Only starts the flow; the outcome arrives later in purchaseSucceededEvent or
        // purchaseFailedEvent. The developer payload is empty.
        OpenIAB.purchaseProduct(sku, string.Empty);
    }

    public void Purchase(IntEvent SaveStateCompleteDelegate, ShopCoinItem item, int cost, int coin)
    {
        // Marks the pending purchase as a coin pack, so success invokes the three-argument
        // callback with the values stored below.
        OperationID=2;
        _SaveStateCompleteDelegate = SaveStateCompleteDelegate;
        _SaveStateCompleteDelegate3 = item;
        _SaveStateCompleteDelegate4 = cost;
        _SaveStateCompleteDelegate5 = coin;

        // Default for cost 0 and for any index not matched below, including negatives and values
        // above 7.
        string sku = "fenvazo_dismounting3d_099";

        // The cost index picks the pack: 1 to 299, 2 to 599, 3 to 999, 4 to 2999, 5 to 4999, 6 to
        // 9999 and 7 to 19999. For example, cost 4 buys fenvazo_dismounting3d_2999.
        if (cost == 1)
        {
            sku = "fenvazo_dismounting3d_299";
        }
        else if (cost == 2)
        {
            sku = "fenvazo_dismounting3d_599";
        }
        else if (cost == 3)
        {
            sku = "fenvazo_dismounting3d_999";
        }
        else if (cost == 4)
        {
            sku = "fenvazo_dismounting3d_2999";
        }
        else if (cost == 5)
        {
            sku = "fenvazo_dismounting3d_4999";
        }
        else if (cost == 6)
        {
            sku = "fenvazo_dismounting3d_9999";
        }
        else if (cost == 7)
        {
            sku = "fenvazo_dismounting3d_19999";
        }

        OpenIAB.purchaseProduct(sku, string.Empty);
    }

    /// <summary>
    /// Passes back the values stored by Purchase, not values read from the purchase result.
    /// </summary>
    private void successpurchase(ShopCoinItem item, int cost, int coin)
    {
        _SaveStateCompleteDelegate.Invoke(item, cost, coin);
    }

    private void successpurchase()
    {
        _SaveStateCompleteDelegate2.Invoke();
    }

    private void billingSupportedEvent()
    {
        UnityEngine.Debug.Log("billingSupportedEvent");
    }

    private void billingNotSupportedEvent(string error)
    {
        UnityEngine.Debug.Log("billingNotSupportedEvent: " + error);
    }

    private void queryInventorySucceededEvent(Inventory inventory)
    {
        UnityEngine.Debug.Log("queryInventorySucceededEvent: " + inventory);
    }

    private void queryInventoryFailedEvent(string error)
    {
        UnityEngine.Debug.Log("queryInventoryFailedEvent: " + error);
    }

    /// <summary>
    /// Lock object that serializes the body of purchaseSucceededEvent, so the state read and the
    /// reset of OperationID happen together.
    /// </summary>
    private readonly object obj = new object();

    /// <summary>
    /// Consumes the purchase first so the same consumable SKU can be bought again. The callback is
    /// invoked right away and does not wait for the consume result, which only gets logged.
    /// </summary>
    private void purchaseSucceededEvent(Purchase purchase)
    {
        lock (obj)
        {
            OpenIAB.consumeProduct(purchase);

            // Any value other than 2 takes the special-pack branch, so its callback must have been
            // set by PurchasePackSpecial.
            if (OperationID==2)
            {
                successpurchase(_SaveStateCompleteDelegate3, _SaveStateCompleteDelegate4, _SaveStateCompleteDelegate5);
            }
            else
            {
                successpurchase();
            }
            // Cleared after each success. The stored callbacks stay in their fields until the next
            // purchase call overwrites them.
            OperationID = 0;
        }
    }

    /// <summary>
    /// A failure is only logged: no callback runs, and OperationID and the stored callbacks keep
    /// their values.
    /// </summary>
    private void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        UnityEngine.Debug.Log("purchaseFailedEvent: " + errorMessage);
    }

    /// <summary>
    /// Consume results are logged only; purchaseSucceededEvent has already granted the purchase
    /// before these arrive.
    /// </summary>
    private void consumePurchaseSucceededEvent(Purchase purchase)
    {
        UnityEngine.Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    private void consumePurchaseFailedEvent(string error)
    {
        UnityEngine.Debug.Log("consumePurchaseFailedEvent: " + error);
    }
}
