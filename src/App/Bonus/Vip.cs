/*
 * Tracks whether the player holds an active store subscription and publishes it as a boolean
 * stream for other components. Products arrive either from the IAP initialization stream or from
 * the purchase listener. They are filtered down to available subscription products with receipts,
 * and each receipt that passes a per-store check is turned into SubscriptionManager info. When the
 * product is subscribed, the flag goes true and a poll re-reads the info about once a minute,
 * clearing the flag and stopping when the subscription lapses. A static instance keeps one copy,
 * which is moved to the scene root and kept across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Purchasing;
using LansaNo.Ad;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.Utility;
using System.Linq;
using UnityEngine.Events;
using System.Runtime.InteropServices;

namespace LansaNo.App.Bonus
{
	/// <summary>
	/// VIPサブスクリプションの制御
	/// </summary>
	public class Vip : MonoBehaviour
	{

        // 購読ストリーム
        private ReactiveProperty<bool> _StreamVip = new ReactiveProperty<bool>(false);
        /// <summary>
        /// ストリーム
        /// </summary>
        public IObservable<bool> OnStreamVip() => (_StreamVip ?? (_StreamVip = new ReactiveProperty<bool>()));


        /// <summary>
        /// Holds the first Vip that woke; any later instance destroys its own GameObject in Awake.
        /// </summary>
        private static Vip _Instance;

        private void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                return;
            }

            if (_Instance != this)
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
		{
			// 更新Dispose
			IDisposable dispose = null;
            // Requires an IAPListener on the same GameObject; its purchase-complete event feeds
            // the same product stream as startup.
            var iapListener = GetComponent<IAPListener>();

            // ストリーム
            // サブスクリプションチェック
            var streamSubscription = new Subject<Product>();

            // The filters run in order, so later checks only read members of a non-null product:
            // null, unavailable, receipt-less and non-subscription products are dropped.
            streamSubscription.Where(x => x != null).
			Where(x => x.availableToPurchase).
			Where(x => x.receipt != null).
			Where(x => x.definition.type == ProductType.Subscription).
			Subscribe(product =>
		   {
			   // Products whose receipt fails the store check only log a message and leave the
			   // flag unchanged.
			   if (checkIfProductIsAvailableForSubscriptionManager(product.receipt))
			   {
				   //You've successfully purchased a subscription, and the Product is available.
				   var extensions = CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>();
				   // The Apple extension's introductory price dictionary is keyed by
				   // store-specific id; when it is null or lacks this product, intro_json is null
				   // and SubscriptionManager gets no introductory data.
				   var introductory_info_dict = extensions.GetIntroductoryPriceDictionary();

				   string intro_json = (introductory_info_dict == null
					|| !introductory_info_dict.ContainsKey(product.definition.storeSpecificId)) ? null : introductory_info_dict[product.definition.storeSpecificId];
				   var p = new SubscriptionManager(product, intro_json);
				   var info = p.getSubscriptionInfo();
				   // These logs only report the info fields and change no state.
				   Log("product id is: " + info.getProductId());
				   Log("purchase date is: " + info.getPurchaseDate());
				   Log("subscription next billing date is: " + info.getExpireDate());
				   Log("is subscribed? " + info.isSubscribed().ToString());
				   Log("is expired? " + info.isExpired().ToString());
				   Log("is cancelled? " + info.isCancelled());
				   Log("product is in free trial peroid? " + info.isFreeTrial());
				   Log("product is auto renewing? " + info.isAutoRenewing());
				   Log("subscription remaining valid time until next billing date is: " + info.getRemainingTime());
				   Log("is this product in introductory price period? " + info.isIntroductoryPricePeriod());
				   Log("the product introductory localized price is: " + info.getIntroductoryPrice());
				   Log("the product introductory price period is: " + info.getIntroductoryPricePeriod());
				   Log("the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles());

				   // チェック
				   if (info.isSubscribed() == Result.True)
				   {
					   // 更新
					   _StreamVip.Value = true;

					   // リリース
					   dispose?.Dispose();

					   // リリース
					   dispose = null;

					   // 経過時間取得
					   var time = Time.realtimeSinceStartup;

					   // ループ処理
					   dispose = this.UpdateAsObservable().Where(_ => Time.realtimeSinceStartup - time > 60).
					   Subscribe(_ =>
					   {
						   // 経過時間取得
						   time = Time.realtimeSinceStartup;
						   // Reassigns the captured variables, so each poll rebuilds the
						   // introductory data and subscription info for the same product; time
						   // was just reset, so the next poll comes about 60 real seconds later,
						   // and any earlier poll was disposed before this one started.
						   extensions = CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>();
						   introductory_info_dict = extensions.GetIntroductoryPriceDictionary();

						   intro_json = (introductory_info_dict == null
						   || !introductory_info_dict.ContainsKey(product.definition.storeSpecificId)) ? null : introductory_info_dict[product.definition.storeSpecificId];
						   p = new SubscriptionManager(product, intro_json);
						   info = p.getSubscriptionInfo();

						   Log(string.Format("check info.isSubscribed : {0}", info.isSubscribed()));

						   // Any Result other than True clears the flag, and the block below then
						   // stops this poll.
						   _StreamVip.Value = info.isSubscribed() == Result.True;

						   // 失敗
						   if (!_StreamVip.Value)
						   {
							   // リリース
							   dispose?.Dispose();

							   // リリース
							   dispose = null;
						   }
					   }).AddTo(this);
				   }
               }
			   else
			   {
				   // The flag keeps its previous value here.
				   Log("This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
			   }
		   });

            // iAPの初期化完了時
            CodelessIAPStoreListener.Instance.OnInitializeStream().
            Subscribe(x =>
            {
                // Every product in the initialized catalog goes through the filter, so a
                // subscription already owned is detected at startup.
                x.products.all.ToList().ForEach(product =>
                {
                    streamSubscription.OnNext(product);
                });

            }).AddTo(this);

            // A completed purchase is checked exactly like the startup products.
            iapListener.onPurchaseComplete.AddListener(x =>
            {
                streamSubscription.OnNext(x);
            });

            // vipオブジェクトは常時存在するように
            if ( transform.parent != null)
            {
                // Detaching is needed because DontDestroyOnLoad applies only to root GameObjects.
                transform.parent = null;
            }
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// IntroductoryInfoPackage
        /// sandboxで購入した場合はこの辺使えない
        /// https://forum.unity.com/threads/does-codelessiapstorelistener-and-subscriptionmanager-work-in-game-with-videotutorials-please-help-me.831531
		/// </summary>
		/// <param name="receipt"> 製品のレシートは次のように見えます。</param>
		/// レシートの例：{"Store":"GooglePlay","TransactionID":"GPA.1234-5678-5252-34349","Payload":"{\"json\":\"{\\\"orderId\\\":\\\"GPA.1234-5678-5252-34349\\\",\\\"packageName\\\":\\\"com.companyname.appname\\\",\\\"productId\\\":\\\"com.companyname.appname.subscription.999\\\",\\\"purchaseTime\\\":1614868749291,\\\"purchaseState\\\":0,\\\"developerPayload\\\":\\\"{\\\\\\\"receipt\\\\\\\":null,\\\\\\\"is_free_trial\\\\\\\":false,\\\\\\\"has_introductory_price_trial\\\\\\\":false,\\\\\\\"is_updated\\\\\\\":true}\\\",\\\"purchaseToken\\\":\\\"PURCHASE_TOKEN\\\",\\\"autoRenewing\\\":true,\\\"acknowledged\\\":true}\",\"signature\":\"SIGNATURE\"}"}
		/// 戻り値機能が有効な場合、このメソッドはpass / failを返します。
		/// <return cref="true">この製品はSubscriptionManagerクラスで利用可能です。</return>
		private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
        {
            // The receipt must decode to a JSON object; if it lacks the Store or Payload key, the
            // check fails.
            var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
            if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
            {
                Log("The product receipt does not contain enough information");
                return false;
            }
            var store = (string)receipt_wrapper["Store"];
            var payload = (string)receipt_wrapper["Payload"];

            // A null payload skips the store switch and returns false.
            if (payload != null)
            {
                switch (store)
                {
                    // Google Play receipts nest JSON strings three deep: the payload holds json,
                    // json holds developerPayload, and developerPayload must carry both
                    // is_free_trial and has_introductory_price_trial.
                    case GooglePlay.Name:
                        {
                            var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                            if (!payload_wrapper.ContainsKey("json"))
                            {
                                Log("The product receipt does not contain enough information, the 'json' field is missing");
                                return false;
                            }
                            var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                            if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                            {
                                Log("The product receipt does not contain enough information, the 'developerPayload' field is missing");
                                return false;
                            }
                            var developerPayloadJSON = (Dictionary<string, object>)MiniJson.JsonDecode((string)original_json_payload_wrapper["developerPayload"]);
                            if (developerPayloadJSON == null || !developerPayloadJSON.ContainsKey("is_free_trial") || !developerPayloadJSON.ContainsKey("has_introductory_price_trial"))
                            {
                                Log("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                                return false;
                            }
                            return true;
                        }
                    // These stores need no payload inspection and pass whenever a payload is
                    // present.
                    case AppleAppStore.Name:
                    case AmazonApps.Name:
                    case MacAppStore.Name:
                        {
                            return true;
                        }
                    // Any other store name fails the check.
                    default:
                        {
                            return false;
                        }
                }
            }
            return false;
        }

		/// <summary>
		/// コンソールにログを表示
		/// </summary>
		private void Log(string str)
		{
			Debug.Log(str);
		}
	}
}
