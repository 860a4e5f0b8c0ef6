/*
 * Shows a connecting popup on request and runs API observables with error handling. BeginConnect
 * opens the popup and EndConnect asks it to close, through a subject the two share. Connect lets
 * only successful results through: a maintenance result shows its message and returns to the Menu
 * scene, and any other error offers a retry or a return to the Menu.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Presenter;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Utility;

namespace LansaNo.App.Network
{
	public class ConnectionManager : Singleton<ConnectionManager>
	{
		/// <summary>
		/// Replaced by each BeginConnect, so EndConnect reaches only the latest popup; Take(1)
		/// makes further EndConnect calls do nothing for it.
		/// </summary>
		Subject<Unit> _StreamConnect;

		public void BeginConnect()
		{
			// データを表示しに行く前に、接続中ポップアップを表示するリクエストだけしたい。
			// ダイアログ等ほかのUIがあったり、ゲーム進行の都合でセーブや報酬処理を維持するたいミングをずらしたりもしたいので、閉じ方は閉じたいときに要求できるようにする
			var connectionData = new Presenter.Connection.Data();

			var param = new PopupParam();
			var connectionParam = param.SetParam(connectionData);
			UIManager.Instance.Show(nameof(Presenter.Connection), connectionParam);

			// 段取り的にまずポップアップ表示だけしたいので、言い換えの場所を用意しておく
			_StreamConnect = new Subject<Unit>();

			_StreamConnect.Take(1).Subscribe(_ => {
				// The popup is not closed here; the flag is set on the data object that was handed
				// to it.
				connectionData.IsReqClose = true;
			});
		}

		public void EndConnect()
		{
			// 通信間で接続中表示を維持したいけど一度表示は消えて通信を完了と判断される際に、前の通信処理の消えているポップアップのCloseを撃つ
			if (_StreamConnect != null)
			{
				_StreamConnect.OnNext(Unit.Default);
			}
		}

		/// <summary>
		/// 通信開始
		/// </summary>
		/// <returns>通信の結果</returns>
		public IObservable<ApiResult> Connect(IObservable<ApiResult> stream)
		{
			return Observable.Create<ApiResult>(
				observer => {
                    var disposable = Disposable.Create(() => Utility.Utility.Nothing());

                    // Assigned first so that the lambda below can call itself for a retry.
                    UnityAction connect = () => Utility.Utility.Nothing();
					connect = () => {
						// 冗長だが、最初の結果が終わりの処理で、全体が終了する、という順番にしている
						// ここが通信に失敗したらエラーポップアップを表示して、遷移を戻して呼び出し元もとにもどってきてもらう
						stream.Take(1).Subscribe(
							result => {
								if(result.IsError)
								{
									if(result.Status == NetworkStatus.Status.Maintenance)
									{
										// Maintenance results keep the reply body from Api.Parse,
										// which holds maintenance_info.
										var data = JsonUtility.FromJson<Api.CommonData>(result.Json); 

										var title = TextData.Get("Error4");
										var message = data.maintenance_info.message ?? "";
										UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(MessagePopup.GetParamOne(title, message))).SetClose(() => {
											EndConnect();
											SceneManager.Instance.Change(nameof(LansaNo.App.Scene.Menu), true);
										});
									}
									else
									{
										var param = new PopupParam();
										param.SetParam(result);
										param.SetDecide(() => {
											// リトライ
											Observable.ReturnUnit().DelayFrame(1).Subscribe(_ =>
												{
													// The retry waits one frame, then subscribes to
													// stream again, which for ApiManager's observables
													// sends a new request; the outer observer keeps
													// waiting.
													connect();
												}).AddTo(this);
										});
										param.SetCancel(() => {
											// やめる
											EndConnect();
											SceneManager.Instance.Change(nameof(LansaNo.App.Scene.Menu), true);
										});

										UIManager.Instance.Show(nameof(Presenter.Error), param);
										return;
									}
								}
								else
								{
									// On success, sends the result on and completes.
									observer.OnNext(result);
									observer.OnCompleted();
								}
							}).AddTo(this);
					} ;
					// Error results never reach the observer; it gets a value only when an attempt
					// succeeds.
					connect();

					return disposable;
				});
		}
	}
}
