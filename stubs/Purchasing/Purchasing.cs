// Stand-in for Unity IAP (UnityEngine.Purchasing) with its Codeless listener: no store is reached,
// and it answers unpaid. The Codeless catalogue holds one subscription product, not bought: no
// receipt, so nothing is subscribed. Only a test's own call (CodelessIAPStoreListener.Purchase)
// buys it: the product gets a Google Play receipt and the IAPListeners hear of the purchase.
// Members are those the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum Result { True, False, Unsupported }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public bool availableToPurchase => true;

        /// <summary>The store's receipt of the purchase; null while the product is not bought.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
    }

    public interface IStoreController { ProductCollection products { get; } }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        Dictionary<string, string> GetIntroductoryPriceDictionary();
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class AmazonApps { public const string Name = "AmazonAppStore"; }
    public static class MacAppStore { public const string Name = "MacAppStore"; }

    /// <summary>Codeless IAP's component that hands each completed purchase to the game.</summary>
    public class IAPListener : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : Events.UnityEvent<Product> { }
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
    }

    /// <summary>
    /// The Codeless IAP store, one per game world. It is initialised in the frame after it is
    /// first asked for, with its catalogue.
    /// </summary>
    public class CodelessIAPStoreListener : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>The subscription product of the catalogue.</summary>
        public const string SubscriptionId = "vip";

        static CodelessIAPStoreListener _instance;
        readonly List<IObserver<IStoreController>> _waiting = new List<IObserver<IStoreController>>();
        bool _initialized;

        [ModuleInitializer]
        internal static void Init() => Engine.Resetting += () => _instance = null;

        public static CodelessIAPStoreListener Instance
        {
            get
            {
                if (_instance != null) return _instance;
                var store = _instance = new CodelessIAPStoreListener();
                Engine.Post(() =>
                {
                    store._initialized = true;
                    store._waiting.ToList().ForEach(x => { x.OnNext(store); x.OnCompleted(); });
                    store._waiting.Clear();
                });
                return store;
            }
        }

        public ProductCollection products { get; } = new ProductCollection(new[] { new Product(new ProductDefinition(SubscriptionId, ProductType.Subscription)) });
        public IExtensionProvider ExtensionProvider => this;
        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        /// <summary>No product has an introductory price.</summary>
        public Dictionary<string, string> GetIntroductoryPriceDictionary() => new Dictionary<string, string>();

        /// <summary>Sends the store controller once the store is initialised, then completes.</summary>
        public IObservable<IStoreController> OnInitializeStream() => UniRx.Observable.Create<IStoreController>(o =>
        {
            if (_initialized)
            {
                o.OnNext(this);
                o.OnCompleted();
                return UniRx.Disposable.Empty;
            }
            _waiting.Add(o);
            return UniRx.Disposable.Create(() => _waiting.Remove(o));
        });

        /// <summary>
        /// A test's own call: the player buys the product now, for the given days (a subscription
        /// renews automatically). Its receipt is set and every active IAPListener hears of it.
        /// </summary>
        public void Purchase(string productId, int days = 30)
        {
            var product = products.all.First(x => x.definition.id == productId);
            var now = DateTimeOffset.UtcNow;
            var developerPayload = JsonSerializer.Serialize(new Dictionary<string, object> { ["is_free_trial"] = false, ["has_introductory_price_trial"] = false });
            var json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["orderId"] = "GPA.0000-0000-0000-" + now.ToUnixTimeMilliseconds(),
                ["productId"] = productId,
                ["purchaseTime"] = now.ToUnixTimeMilliseconds(),
                ["expiryTime"] = now.AddDays(days).ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0,
                ["developerPayload"] = developerPayload,
                ["autoRenewing"] = product.definition.type == ProductType.Subscription,
            });
            var payload = JsonSerializer.Serialize(new Dictionary<string, object> { ["json"] = json, ["signature"] = "" });
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, object> { ["Store"] = GooglePlay.Name, ["TransactionID"] = "GPA." + productId, ["Payload"] = payload });
            foreach (var listener in Object.FindObjectsOfType<IAPListener>()) listener.onPurchaseComplete.Invoke(product);
        }
    }

    /// <summary>Reads a product's receipt for its subscription.</summary>
    public class SubscriptionManager
    {
        readonly Dictionary<string, object> _purchase;

        public SubscriptionManager(Product product, string introJson)
        {
            var receipt = (Dictionary<string, object>)MiniJson.JsonDecode(product.receipt);
            var payload = (Dictionary<string, object>)MiniJson.JsonDecode((string)receipt["Payload"]);
            _purchase = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload["json"]);
        }

        public SubscriptionInfo getSubscriptionInfo() => new SubscriptionInfo(_purchase);
    }

    public class SubscriptionInfo
    {
        readonly Dictionary<string, object> _purchase;
        internal SubscriptionInfo(Dictionary<string, object> purchase) { _purchase = purchase; }

        DateTime Date(string key) => DateTimeOffset.FromUnixTimeMilliseconds((long)_purchase[key]).UtcDateTime;
        static Result Of(bool value) => value ? Result.True : Result.False;

        public string getProductId() => (string)_purchase["productId"];
        public DateTime getPurchaseDate() => Date("purchaseTime");
        public DateTime getExpireDate() => Date("expiryTime");
        public Result isSubscribed() => Of((long)_purchase["purchaseState"] == 0 && DateTime.UtcNow < getExpireDate());
        public Result isExpired() => Of(DateTime.UtcNow >= getExpireDate());
        public Result isCancelled() => Of(!(bool)_purchase["autoRenewing"]);
        public Result isFreeTrial() => Result.False;
        public Result isAutoRenewing() => Of((bool)_purchase["autoRenewing"]);
        public TimeSpan getRemainingTime() => getExpireDate() - DateTime.UtcNow;
        public Result isIntroductoryPricePeriod() => Result.False;
        public string getIntroductoryPrice() => "not available";
        public TimeSpan getIntroductoryPricePeriod() => TimeSpan.Zero;
        public long getIntroductoryPricePeriodCycles() => 0;
    }

    /// <summary>Unity IAP's JSON reader: objects, arrays, strings, longs, doubles, bools and null.</summary>
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            using var document = JsonDocument.Parse(json);
            return Value(document.RootElement);
        }

        static object Value(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Value).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
