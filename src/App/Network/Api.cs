/*
 * Sends the game's requests to the server and hands each reply to a callback as an ApiResult.
 * Public request methods build either a WWWForm for a POST or a query string for a GET. Both kinds
 * go through Post or Get, which stop at once when there is no network and otherwise run the
 * request with a ten second timeout. A reply goes to Parse, which updates TimeManager's date from
 * the headers, reads the shared fields and lets CheckError pick a status. Errors thrown by the
 * request or by the JSON reader go to Error instead. The nested Serializable classes mirror the
 * reply JSON, which callers parse again from ApiResult.Json.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.Core.UI;
using LansaNo.Utility;

namespace LansaNo.App.Network
{
	public class Api : MonoBehaviour
	{
		/// <summary>
		/// User part carried by the replies; CheckError looks at its status, and in a login reply
		/// its id is the value ApiManager saves as the user id.
		/// </summary>
		[Serializable]
		public class UserData
		{
			public int id;
			public string status;
		}

		[Serializable]
		public class ErrorInfo
		{
			public string message;
			public string code;
		}

		/// <summary>
		/// Parse reads only these shared fields from every reply, before a caller parses the same
		/// body again as its own reply class.
		/// </summary>
		[Serializable]
		public class CommonData
		{
			public string status;
			public UserData user;
			public ErrorInfo error_info;
			public MaintenanceInfo maintenance_info;
		}

		[Serializable]
		public class LoginData
		{
			public string status;
			public UserData user;
		}

		[Serializable]
		public class TicketData
		{
			public int id;
			public int kind;
			public int count;
		}

		/// <summary>
		/// Reply to post_tickets. The three getters take the count for ticket kind 1, 2 or 3 from
		/// tickets; with tickets [{kind:1,count:4},{kind:3,count:2}], NormalTicketNum is 4,
		/// GoldTicketNum 0 and GameTicketNum 2.
		/// </summary>
		[Serializable]
		public class TicketsData
		{
			public string status;
			public UserData user;

			/// <summary>
			/// チケット一覧
			/// </summary>
			public List<TicketData> tickets;

			/// <summary>
			/// 対象外
			/// </summary>
			public int NormalTicketNum {
				get {
					// A list with no entry of this kind gives 0, as GameTicketNum does.
					if (!tickets.Any(d => d.kind == TicketKindNormal)) {
						return 0;
					}
					return tickets.FirstOrDefault(d => d.kind == TicketKindNormal).count;
				}
			}

			/// <summary>
			/// 対象外
			/// </summary>
			public int GoldTicketNum {
				get {
					if (!tickets.Any(d => d.kind == TicketKindGold)) {
						return 0;
					}
					return tickets.FirstOrDefault(d => d.kind == TicketKindGold).count;
				}
			}

			/// <summary>
			/// ゲーム内チケット
			/// </summary>
			public int GameTicketNum {
				get {
					if (!tickets.Any(d => d.kind == TicketKindGame)) {
						return 0;
					}
					return tickets.FirstOrDefault(d => d.kind == TicketKindGame).count;
				}
			}
		}

		/// <summary>
		/// Entry of the get_presents list; what sort of present it is comes from its code string,
		/// not from a separate field.
		/// </summary>
		[Serializable]
		public class PresentItem
		{
			public int id;
			public string code;
			public string name;
			public int sort;
			public bool got_it;
			public bool empty;

			/// <summary>
			/// グッズ
			/// </summary>
			public bool IsGoods {
				// True when Gacha's CodeGoods appears anywhere in code as a substring, not only at
				// its start; IsVoice works the same way with CodeVoiceimage.
				get {
					return code.IndexOf(LansaNo.App.Gacha.Define.CodeGoods) >= 0;
				}
			}

			/// <summary>
			/// ボイス
			/// </summary>
			public bool IsVoice {
				get {
					return code.IndexOf(LansaNo.App.Gacha.Define.CodeVoiceimage) >= 0;
				}
			}
		}

		[Serializable]
		public class PresentData
		{
			public string status;
			public UserData user;

			public List<PresentItem> presents;
		}

		/// <summary>
		/// One capsule from a draw reply. Item is a property, and JsonUtility fills fields only, so
		/// Item is null after parsing until something assigns it.
		/// </summary>
		[Serializable]
		public class CapsuleItem
		{
			public int id;
			public string code;
			public string name;

			/// <summary>
			/// メダル
			/// </summary>
			public bool IsMedal {
				get {
					return code.IndexOf(LansaNo.App.Gacha.Define.CodeMedal) >= 0;
				}
			}

			/// <summary>
			/// グッズ
			/// </summary>
			public bool IsGoods {
				get {
					return code.IndexOf(LansaNo.App.Gacha.Define.CodeGoods) >= 0;
				}
			}

			/// <summary>
			/// ボイス
			/// </summary>
			public bool IsVoice {
				get {
					return code.IndexOf(LansaNo.App.Gacha.Define.CodeVoiceimage) >= 0;
				}
			}

			/// <summary>
			/// 交換コード
			/// </summary>
			public bool IsExchange {
				get {
					return code.IndexOf(LansaNo.App.Gacha.Define.CodeTicketExchange) >= 0;
				}
			}

			/// <summary>
			/// カプセルで受け取ったアイテム
			/// </summary>
			public Collection.PrefabCollectionItem Item { get; set; } = null;

			/// <summary>
			/// カプセルを開封したかどうか
			/// </summary>
			public bool IsLoaded {
				// A medal counts as opened at once because it needs no Item; any other capsule
				// counts as opened only once Item has been assigned.
				get {
					if (IsMedal) {
						return true;
					} else {
						return Item != null;
					}
				}
			}
		}

		/// <summary>
		/// Reply to post_fetch_capsules: the capsules drawn plus the ticket counts the reply
		/// carries, which ApiManager saves before passing the capsules on.
		/// </summary>
		[Serializable]
		public class CapsuleData
		{
			public string status;
			public UserData user;

			public List<CapsuleItem> capsules;

			public List<TicketData> tickets;

			/// <summary>
			/// 通常チケット本数
			/// </summary>
			public int NormalTicketNum {
				get {
					// A reply without this kind gives 0, like the getters above.
					if (!tickets.Any(d => d.kind == TicketKindNormal)) {
						return 0;
					}
					// Find and FirstOrDefault both give the first match here; the Any check above
					// makes sure a match exists before count is read.
					return tickets.Find(d => d.kind == TicketKindNormal).count;
				}
			}

			/// <summary>
			/// プラチナチケット本数
			/// </summary>
			public int GoldTicketNum {
				get {
					if (!tickets.Any(d => d.kind == TicketKindGold)) {
						return 0;
					}
					return tickets.Find(d => d.kind == TicketKindGold).count;
				}
			}

			/// <summary>
			/// ゲーム内チケット本数
			/// </summary>
			public int GameTicketNum {
				get {
					if (!tickets.Any(d => d.kind == TicketKindGame)) {
						return 0;
					}
					return tickets.FirstOrDefault(d => d.kind == TicketKindGame).count;
				}
			}
		}

		[Serializable]
		public class CancelPresentData
		{
			public string status;
			public UserData user;
		}

		[Serializable]
		public class MaintenanceInfo
		{
			public string message;
		}

		[Serializable]
		public class Medals
		{
			public int user_id;
			public int number;
		}

		/// <summary>
		/// ApiManager saves medals.number as the medal count.
		/// </summary>
		[Serializable]
		public class MedalData
		{
			public string status;
			public UserData user;
			public Medals medals;
		}

		[Serializable]
		public class LoginCounts
		{
			public int cnt;
		}

		[Serializable]
		public class LoginBonusData
		{
			public string status;
			public UserData user;
			public LoginCounts login_counts;
		}

		[Serializable]
		public class LoginBonusItem
		{
			public int id;
			public string name;
			public string code;
			public int quantity;
			public int number;
		}

		public class LoginBonusListData
		{
			public string status;
			public UserData user;
			public List<LoginBonusItem> present_lists;
		}

		[Serializable]
		public class VersionChecksItem
		{
			/// <summary>
			/// バージョン情報
			/// alert： 0（強制）、1（選択）
			/// store： 0（ストアのみ）、1（ダウンロード出来る）、2（全て）
			/// </summary>
			public int versions;

			/// <summary>
			/// 処理情報
			/// 0（処理が行れ無い）、1（データのDownload）、2（バイナリDownload）
			/// </summary>
			public int actions;

			/// <summary>
			/// URL
			/// </summary>
			public string urls;

			/// <summary>
			/// メッセージ
			/// </summary>
			public string messages;
		}

		[Serializable]
		public class VersionChecksData
		{
			public string status;
			public UserData user;
			public VersionChecksItem results;
		}

		[Serializable]
		public class CampaignInfo
		{
			/// <summary>
			/// キャンペーンID
			/// </summary>
			public int campaign_id;

			/// <summary>
			/// 大当たり種別
			/// </summary>
			public int console_type;

			/// <summary>
			/// 大当たりメッセージ
			/// </summary>
			public string message;

			/// <summary>
			/// 大当たりコンソール名称
			/// </summary>
			public string console_name;
		}

		[Serializable]
		public class ExchangeConsole
		{
			/// <summary>
			/// 未交換件数
			/// 0：全て交換済み
			/// 0以上：未交換あり
			/// </summary>
			public int count;
		}

		[Serializable]
		public class CampaignData
		{
			public string status;
			public UserData user;
			public CampaignInfo campaign;

			/// <summary>
			/// 交換所
			/// </summary>
			public ExchangeConsole exchange_console;
		}

		/// <summary>
		/// Values of TicketData.kind that the ticket count getters of TicketsData and CapsuleData
		/// look for.
		/// </summary>
		const int TicketKindNormal = 1;
		const int TicketKindGold = 2;
		const int TicketKindGame = 3;

		/// <summary>
		/// Path of every request, with no server part added in this class; a GET appends its query,
		/// giving for example api/?mode=get_campaign.
		/// </summary>
		const string UrlApi = "api/";
		/// <summary>
		/// After this many seconds UniRx's Timeout fails the request with a TimeoutException, which
		/// Error turns into Status.Timeout.
		/// </summary>
		const float TimeoutSec = 10;

		/// <summary>
		/// Gives cb an Error result and returns false when the device reports no network, so Post
		/// and Get send nothing in that case.
		/// </summary>
		bool CheckNetworkReachability(UnityAction<ApiResult> cb)
		{
			bool ret = true;

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				cb(new ApiResult(NetworkStatus.Status.Error));
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Runs for every reply that arrives within the timeout, before any status is checked, so
		/// the server date is taken from error replies too.
		/// </summary>
		void Parse(WWW www, UnityAction<ApiResult> cb)
		{

			var timeManager = TimeManager.Instance;
			if (timeManager != null)
			{
				timeManager.SetDate(www.responseHeaders);
			}

			string json = www.text;
			// An empty body ends here as ErrorUnknown, before any JSON is read.
			if (string.IsNullOrEmpty(json)) {
				cb?.Invoke(new ApiResult(NetworkStatus.Status.ErrorUnknown, json, "-2"));
				return;
			}

			// コマンド実施前にまず入出力などのシステムメンテナンス状況の確認を行ってください。
			// ・下記のいづれかが "maintenance" になっている場合、システムメンテナンス中と判断して、処理を行わないようにしてください。
			// 応答JSON:
			// [共通]
			// {
			// 	"status": "maintenance",
			// 	“maintenance_info”: {
			// 		"message": "システムメンテナンス中です。"
			// 	}
			// }

			CommonData data;
			try {
				data = JsonUtility.FromJson<CommonData>(json);
			} catch (Exception ex) {
				// A body that is not JSON (an error page) is reported as an error.
				Error(ex, cb);
				return;
			}
			// The body is kept on error results as well, so a maintenance result still carries
			// maintenance_info for ConnectionManager to read.
			var status = CheckError(data);
			if (status.IsError) {
				status.Json = json;
				if (cb != null) {
					cb(status);
				}
				return;
			}

			// Callers receive the raw JSON and parse it again as their own reply class.
			cb?.Invoke(new ApiResult(NetworkStatus.Status.OK, json));
		}

		void Error(Exception ex, UnityAction<ApiResult> cb)
		{
			// Only an exact TimeoutException becomes Timeout; any other exception, such as a
			// request error or a JSON parse error, becomes ErrorUnknown.
			if (ex.GetType() == typeof(TimeoutException)) {
				Log("error time out");
				cb?.Invoke(new ApiResult(NetworkStatus.Status.Timeout));
			} else {
				Log("error unknown");
				cb?.Invoke(new ApiResult(NetworkStatus.Status.ErrorUnknown));
			}
		}

		/// <summary>
		/// Checks run in a fixed order and the first match wins: missing user, then user status,
		/// then reply status, then error_info. A reply with status "maintenance" and a banned user
		/// therefore gives UserBanned, not Maintenance.
		/// </summary>
		ApiResult CheckError(CommonData common)
		{
			var status = new ApiResult(NetworkStatus.Status.OK);

			// A reply without a user object is reported as UserNone, unless it is the maintenance
			// reply, which carries none.
			if (common.user == null && common.maintenance_info == null) {
				status.Status = NetworkStatus.Status.UserNone;
				return status;
			}

			// The ?. lets a maintenance reply without a user reach the status check; any user
			// status other than these two also goes on to it.
			switch (common.user?.status) {
			case "suspended":
				status.Status = NetworkStatus.Status.Bad;
				return status;
			case "banned":
				status.Status = NetworkStatus.Status.UserBanned;
				return status;
			}

			// The reply status is lowered first, so "OK" and "Maintenance" match as well.
			switch (common.status.ToLower()) {
			case "ok":
				return status;
			// システムメンテナンスレスポンス
			case "maintenance":
				status.Status = NetworkStatus.Status.Maintenance;
				// The maintenance message is stored as ErrorCode.
				status.ErrorCode = common.maintenance_info?.message;
				return status;
			}

			// サーバ応答エラー
			if (common.error_info != null) {
				status.Status = NetworkStatus.Status.ErrorUnknown;
				// message is preferred over code; when both are empty, ErrorCode stays as the
				// constructor set it.
				if (!String.IsNullOrEmpty(common.error_info.message)) {
					status.ErrorCode = common.error_info.message ?? "";
				} else if (!String.IsNullOrEmpty(common.error_info.code)) {
					status.ErrorCode = common.error_info.code ?? "";
				}
			}
			return status;
		}

		void Post(WWWForm form, UnityAction<ApiResult> cb)
		{
			if (!CheckNetworkReachability(cb)) {
				return;
			}
			// The subscription is not kept, so the request runs to its end and cb is reached
			// through either the reply branch or the error branch.
			var www = ObservableWWW.PostWWW(UrlApi, form);
			www.Timeout(TimeSpan.FromSeconds(TimeoutSec))
				.Subscribe(reply => {
					Log(reply.text);
					Parse(reply, cb);
				}, ex => {
					Error(ex, cb);
				});
		}

		void Get(string query, UnityAction<ApiResult> cb)
		{
			if (!CheckNetworkReachability(cb)) {
				return;
			}
			// Queries start with "?", so the URL becomes api/?mode=...
			var www = ObservableWWW.GetWWW(UrlApi + query);
			www.Timeout(TimeSpan.FromSeconds(TimeoutSec))
				.Subscribe(reply => {
					Log(reply.text);
					Parse(reply, cb);
				}, ex => {
					Error(ex, cb);
				});
		}

		public void Login(string uuid, UnityAction<ApiResult> cb)
		{
			var form = new WWWForm();
			// Every request names its server command in the mode field.
			form.AddField("mode", "post_login");
			form.AddField("uuid", uuid);
			Post(form, cb);
		}

		public void Ticket(string userId, int normal, int gold, UnityAction<ApiResult> cb)
		{
			var form = new WWWForm();
			form.AddField("mode", "post_tickets");
			form.AddField("user_id", userId);
			// Only the normal and gold counts are sent, as updates[normal] and updates[gold]; the
			// game ticket kind is not sent.
			form.AddField("updates[normal]", normal);
			form.AddField("updates[gold]", gold);
			Post(form, cb);
		}

		public void Present(string userId, UnityAction<ApiResult> cb)
		{
			var param = new StringBuilder();
			param.Append("?mode=get_presents");
			param.Append("&user_id=" + userId);
			// 決め打ち
			param.Append("&gacha_id=1");
			Get(param.ToString(), cb);
		}

		public void Gacha(string userId, int times, UnityAction<ApiResult> cb)
		{
			var form = new WWWForm();
			form.AddField("mode", "post_fetch_capsules");
			form.AddField("user_id", userId);
			// 決め打ち
			form.AddField("gacha_id", 1);
			form.AddField("times", times);
			Post(form, cb);
		}

		public void CancelPresent(string userId, int capsule_id, UnityAction<ApiResult> cb)
		{
			var form = new WWWForm();
			form.AddField("mode", "post_cancel_present");
			form.AddField("user_id", userId);
			// 決め打ち
			form.AddField("gacha_id", 1);
			form.AddField("capsule_id", capsule_id);
			Post(form, cb);
		}

		public void Medal(string userId, UnityAction<ApiResult> cb)
		{
			var param = new StringBuilder();
			param.Append("?mode=get_number_of_medals");
			param.Append("&user_id=" + userId);
			Get(param.ToString(), cb);
		}

		public void LoginBonus(string userId, UnityAction<ApiResult> cb)
		{
			var form = new WWWForm();
			form.AddField("mode", "post_loginbonus_count");
			form.AddField("user_id", userId);
			Post(form, cb);
		}

		public void LoginBonusList(UnityAction<ApiResult> cb)
		{
			var param = new StringBuilder();
			param.Append("?mode=get_loginbonus_lists");
			Get(param.ToString(), cb);
		}

		public void VersionChecks(UnityAction<ApiResult> cb)
		{
			var param = new StringBuilder();
			param.Append("?mode=get_version_checks");
			// Define here resolves to the Network namespace's Define, not Gacha's, so its Version
			// is sent as app_version.
			param.Append(string.Format("&app_version={0}", Define.Version));
			Get(param.ToString(), cb);
		}

		public void Campaign(UnityAction<ApiResult> cb)
		{
			var param = new StringBuilder();
			param.Append("?mode=get_campaign");
			Get(param.ToString(), cb);
		}

        private void Log(string str)
        {
        }
    }
}
