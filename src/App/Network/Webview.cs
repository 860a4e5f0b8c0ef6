/*
 * Shows web pages in one WebViewObject. Each static Show* method loads a relative content URL,
 * filling in the gacha UserId where the page needs it, and makes the view visible. The page
 * answers with messages: "close" hides the view and "success" runs the stored success callback.
 * Hiding loads the blank page, clears the success callback and runs the hide callback once. Every
 * static call does nothing while no instance exists.
 */
using UnityEngine;
using UnityEngine.Events;
using LansaNo.App.Manager;
using LansaNo.Utility;

namespace LansaNo.App.Network {
    [RequireComponent(typeof(WebViewObject))]
    [RequireComponent(typeof(DontDestroy))]
    public class Webview : MonoBehaviour {
		/// <summary>
		/// Loaded on every Hide.
		/// </summary>
		private const string UrlBlank = "content/?mode=info&target=blank";
		private const string UrlSignForm = "content/?mode=application_raffle_for_sign&user_id={0}";
		private const string UrlGoodsForm = "content/?mode=application_delivery_for_goods&user_id={0}&capsule_id={1}";
		private const string UrlGoodsList = "content/?mode=info&target=present_rates&gacha_id=1";
		private const string UrlInquiry = "content/?mode=inquiry&user_id={0}";
		private const string UrlNbosctl = "content/?mode=info&target=notation_based_on_speified_commercial_transaction_law";
		private const string UrlToS = "content/?mode=info&target=rules";
		private const string UrlGameConsoleForm = "content/?mode=application_delivery_for_console&user_id={0}";
		/// <summary>
		/// Static, so the static Show* methods reach the first Webview that woke.
		/// </summary>
		private static Webview _Instance;
        private WebViewObject _View;
        private UnityAction _CallbackSuccess;
        private UnityAction _CallbackHide;

        void Awake() {
            if (_Instance == null) {
                _Instance = this;
            }
            else {
                // A duplicate destroys its GameObject, but it still fetches its own WebViewObject
                // below.
                GameObject.Destroy(this.gameObject);
            }
            _View = GetComponent<WebViewObject>();
        }

        void Start() {
			_View.Init(
				(msg) => {
					// "close" and "success" are the only messages handled; any other message is
					// ignored.
					if (msg == "close") {
						Hide();
					} else if (msg == "success") {
						_CallbackSuccess?.Invoke();
					}
				},
				false,
				"",
				null,
				(msg) => {
					// Asks the loaded page to run its giveMeResult function.
					_View.EvaluateJS("javascript:void(giveMeResult());");
				},
				true
			);
		}

        void Update() {
        }

		void Show() {
			_View.SetVisibility(true);
		}

		void Hide() {
			_View.SetVisibility(false);
            // Replaces the previous page so the hidden view no longer holds the old form.
            _Instance?._View.LoadURL(UrlBlank);
			// Cleared on every hide, so each form has to set its success callback again.
			_CallbackSuccess = null;
            // The callback is nulled after it runs, so a hide callback set by a Show* call made
            // from inside it is lost.
            if(_CallbackHide != null) {
                _CallbackHide();
                _CallbackHide = null;
            }
		}

        //取得フォーム
        static public void ShowSignForm(UnityAction cb) {
            if (_Instance == null) { return; }

            // Sets only the success callback; any hide callback still stored runs when this view
            // hides.
            _Instance._CallbackSuccess = cb;
            _Instance._View.LoadURL(string.Format(UrlSignForm, SaveManager.Instance.Gacha.UserId));
			_Instance.Show();
		}

        //商品獲得フォーム
        static public void ShowGoodsForm(int capsule_id, UnityAction success, UnityAction hide) {
            if (_Instance == null) { return; }

            _Instance._CallbackSuccess = success;
            _Instance._CallbackHide = hide;
            // UserId fills the {0} slot of UrlGoodsForm, and capsule_id fills {1}.
            _Instance._View.LoadURL(string.Format(UrlGoodsForm, SaveManager.Instance.Gacha.UserId, capsule_id));
			_Instance.Show();
		}

		//商品一覧
		static public void ShowGoodsList() {
			if (_Instance == null) { return; }

			// Pages without callbacks leave both stored callbacks as they were.
			_Instance._View.LoadURL(UrlGoodsList);
			_Instance.Show();
		}

		//お問い合わせ
		static public void ShowInquiry() {
			if (_Instance == null) { return; }

			_Instance._View.LoadURL(string.Format(UrlInquiry, SaveManager.Instance.Gacha.UserId));
			_Instance.Show();
		}

		//特商法に関する表記
		static public void ShowNbosctl() {
			if (_Instance == null) { return; }

			_Instance._View.LoadURL(UrlNbosctl);
			_Instance.Show();
		}

		//利用規約
		static public void ShowToS() {
			if (_Instance == null) { return; }

			_Instance._View.LoadURL(UrlToS);
			_Instance.Show();
		}

        //ゲーム機取得フォーム
        static public void ShowGameConsoleForm(UnityAction success, UnityAction hide) {
            if (_Instance == null) { return; }

            _Instance._CallbackSuccess = success;
            _Instance._CallbackHide = hide;
            // Stores both callbacks in the same way as ShowGoodsForm, but fills only the UserId
            // slot.
            _Instance._View.LoadURL(string.Format(UrlGameConsoleForm, SaveManager.Instance.Gacha.UserId));
			_Instance.Show();
		}
	}
}
