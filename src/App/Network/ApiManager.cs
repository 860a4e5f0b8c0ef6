/*
 * Wraps each Api request in an observable that sends the request when subscribed, then emits the
 * single ApiResult and completes. On a fine result, a wrapper parses result.Json as the matching
 * reply class and then either stores values in SaveManager and saves, or passes the parsed data to
 * the caller's callback. Error results are emitted unchanged, except in CancelGoods. The requests
 * tied to a user send the user id that Login saves, so they need Login to have stored one first.
 * The returned disposables do nothing, so unsubscribing stops neither a request nor its saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using LansaNo.Core.UI;
using LansaNo.App.Manager;
using LansaNo.Core;
using LansaNo.Utility;
using LansaNo.App.Gacha;

namespace LansaNo.App.Network
{
	public class ApiManager : Singleton<ApiManager>
	{
		/// <summary>
		/// Serialized reference to the Api component that sends every request.
		/// </summary>
		[SerializeField] Api _Api;

		/// <summary>
		/// A second ApiManager destroys its own GameObject, so only the first creates TimeManager,
		/// which Api.Parse updates from reply headers.
		/// </summary>
		void Awake()
		{
			if (ApiManager.Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			TimeManager.CreateInstance();

		}

		/// <summary>
		/// With no saved user id, registers the saved Guid as uuid; with one, emits OK at once
		/// without sending a request.
		/// </summary>
		public IObservable<ApiResult> Login()
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("login start");
					if (String.IsNullOrEmpty(SaveManager.Instance.Gacha.UserId)) {
						Log("login first");
						_Api.Login(SaveManager.Instance.Gacha.Guid, result => {
							if (result.IsFine) {
								Log("login ok");
								var data = JsonUtility.FromJson<Api.LoginData>(result.Json);
								// The server's numeric user id is stored as text and sent with the
								// later requests.
								SaveManager.Instance.Gacha.UserId = data.user.id.ToString();
								SaveManager.Instance.Save();
							} else {
								Log("login error");
								if (string.IsNullOrEmpty(SaveManager.Instance.Gacha.UserId))
								{
									// 初回にエラーだったら新規ユーザとして作成する
									SaveManager.Instance.Gacha.Guid = System.Guid.NewGuid().ToString();
									SaveManager.Instance.Save();
								}
							}
							observer.OnNext(result);
							observer.OnCompleted();
						});
						return disposable;
					}

					Log("login finished up. " + SaveManager.Instance.Gacha.UserId);
					// 取得済みなら処理を抜ける
					observer.OnNext(new ApiResult(NetworkStatus.Status.OK));
					observer.OnCompleted();
					return disposable;
				});
		}

		/// <summary>
		/// Sends the counts, then saves the counts from the reply; cb runs only after a fine reply
		/// has been saved, and before the result is emitted.
		/// </summary>
		public IObservable<ApiResult> Ticket(int normal, int gold, UnityAction cb)
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("ticket start");
					_Api.Ticket(SaveManager.Instance.Gacha.UserId, normal, gold, result => {
						if (result.IsFine) {
							Log("ticket ok");
							var data = JsonUtility.FromJson<Api.TicketsData>(result.Json);
							// A reply listing kind 1 with count 3 and kind 2 with count 0 saves
							// TicketNormal 3, TicketGold 0 and TicketPlatinum 0, since kind 3 is
							// absent.
							SaveManager.Instance.Gacha.TicketNormal = data.NormalTicketNum;
							SaveManager.Instance.Gacha.TicketGold = data.GoldTicketNum;
							// プラチナチケット本数をマネージャを通して更新する
							SaveManager.Instance.Gacha.TicketPlatinum = data.GameTicketNum;
							SaveManager.Instance.Save();

							cb?.Invoke();
						} else {
							Log("ticket error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		/// <summary>
		/// Passes the presents list to cb without saving anything; on an error, cb is not called.
		/// </summary>
		public IObservable<ApiResult> Collection(UnityAction<List<Api.PresentItem>> cb)
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("collection start");
					_Api.Present(SaveManager.Instance.Gacha.UserId, result => {
						if (result.IsFine) {
							Log("collection ok");
							var data = JsonUtility.FromJson<Api.PresentData>(result.Json);
							cb?.Invoke(data.presents);
						} else {
							Log("collection error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		/// <summary>
		/// The ticket counts are saved before cb receives the capsules, so cb already sees the
		/// updated save.
		/// </summary>
		public IObservable<ApiResult> Gacha(int times, UnityAction<List<Api.CapsuleItem>> cb)
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("gacha start");
					_Api.Gacha(SaveManager.Instance.Gacha.UserId, times, result => {
						if (result.IsFine) {
							Log("gacha ok");
							var data = JsonUtility.FromJson<Api.CapsuleData>(result.Json);
							SaveManager.Instance.Gacha.TicketNormal = data.NormalTicketNum;
							SaveManager.Instance.Gacha.TicketGold = data.GoldTicketNum;
							// プラチナチケット本数をマネージャを通して更新する
							SaveManager.Instance.Gacha.TicketPlatinum = data.GameTicketNum;
							SaveManager.Instance.Save();
							cb?.Invoke(data.capsules);
						} else {
							Log("gacha error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		public IObservable<ApiResult> CancelGoods(int capsule_id)
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("cancel start");
					_Api.CancelPresent(SaveManager.Instance.Gacha.UserId, capsule_id, result => {
						if (result.IsFine) {
							Log("cancel ok");
						} else {
							Log("cancel error");
							// Statuses that come at or after UserNone in NetworkStatus.Status are
							// reported as OK; those before it stay errors.
							if (result.Status >= NetworkStatus.Status.UserNone) {
								// 引き換えは行われているので、一部エラーが起きても引き換えは済んでいるものとして処理する
								result.Status = NetworkStatus.Status.OK;
							}
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		/// <summary>
		/// Stores medals.number from the reply as the saved medal count.
		/// </summary>
		public IObservable<ApiResult> Medal()
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("medal start");
					_Api.Medal(SaveManager.Instance.Gacha.UserId, result => {
						if (result.IsFine) {
							Log("medal ok");
							var data = JsonUtility.FromJson<Api.MedalData>(result.Json);
							SaveManager.Instance.Gacha.RaphaelMedal = data.medals.number;
							SaveManager.Instance.Save();
						} else {
							Log("medal error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		/// <summary>
		/// Saves the server's login count in SaveManager's LoginBonus data.
		/// </summary>
		public IObservable<ApiResult> LoginBonus()
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("login bonus start");
					_Api.LoginBonus(SaveManager.Instance.Gacha.UserId, result => {
						if (result.IsFine) {
							Log("login bonus ok");
							var data = JsonUtility.FromJson<Api.LoginBonusData>(result.Json);
							SaveManager.Instance.LoginBonus.Count = data.login_counts.cnt;
							SaveManager.Instance.Save();
						} else {
							Log("login bonus error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		public IObservable<ApiResult> LoginBonusList(UnityAction<List<Api.LoginBonusItem>> cb)
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("login bonus list start");
					_Api.LoginBonusList(result => {
						if (result.IsFine) {
							Log("login bonus list ok");
							var data = JsonUtility.FromJson<Api.LoginBonusListData>(result.Json);
							cb?.Invoke(data.present_lists);
						} else {
							Log("login bonus list error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		/// <summary>
		/// Hands results to cb; acting on its alert and download values is left to cb.
		/// </summary>
		public IObservable<ApiResult> VersionChecks(UnityAction<Api.VersionChecksItem> cb)
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("versionchecks start");
					_Api.VersionChecks(result => {
						if (result.IsFine) {
							Log("versionchecks ok");
							var data = JsonUtility.FromJson<Api.VersionChecksData>(result.Json);
							cb?.Invoke(data.results);
						} else {
							Log("versionchecks error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

		/// <summary>
		/// Unlike the other wrappers, passes the whole parsed reply, so cb also gets
		/// exchange_console.
		/// </summary>
		public IObservable<ApiResult> Campaign(UnityAction<Api.CampaignData> cb)
		{
			return Observable.Create<ApiResult>(
				observer => {
					var disposable = Disposable.Create(() => Utility.Utility.Nothing());

					Log("campaign start");
					_Api.Campaign(result => {
						if (result.IsFine) {
							Log("campaign ok");
							cb?.Invoke(JsonUtility.FromJson<Api.CampaignData>(result.Json));
						} else {
							Log("campaign error");
						}
						observer.OnNext(result);
						observer.OnCompleted();
					});
					return disposable;
				});
		}

        private void Log(string str)
        {
        }
    }
}
