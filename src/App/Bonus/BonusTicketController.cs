/*
 * Spawns collectible bonus tickets on a timer, turns taps on them into normal gacha tickets, and
 * saves which slots are filled. Start wires this through local subjects: generation places a
 * ticket in a randomly chosen empty slot, a tap adds a pending normal ticket and may call the
 * server, and saving writes the timer ticks and one flag per slot. The update loop starts only
 * after the Bonus scene's prepared stream has fired once and either seeded a first visit or
 * restored saved state. Fever and VIP flags from other objects switch generation to the shorter
 * interval, and a static counter of collected tickets triggers an interstitial ad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;
using System.Collections.Concurrent;
using LansaNo.Core;
using LansaNo.App.Gacha;
using LansaNo.App.Network;
using LansaNo.App.Manager;
using LansaNo.Ad;
using LansaNo.Utility;
using LansaNo.Data;
using LansaNo.App.Scene;

namespace LansaNo.App.Bonus
{
	/// <summary>
	/// ボーナスチケット管理
	/// </summary>
	public class BonusTicketController : MonoBehaviour
	{
		/// <summary>
		/// Supplies the first-visit ticket count, the normal and fever generation intervals, and
		/// the normal-ticket count that triggers an exchange.
		/// </summary>
		[SerializeField]
		private DataBonus _DataBonus;

		/// <summary>
		/// Supplies the collected-ticket count at which an interstitial ad may be shown.
		/// </summary>
		[SerializeField]
		private DataSystem _DataSystem;

		/// <summary>
		/// Triggered with IsPlay only after the exchange move effect has finished playing.
		/// </summary>
		[SerializeField]
		private Animator _AnimGold;

		/// <summary>
		/// Triggered with IsPlay on every collected ticket, whether or not an exchange follows.
		/// </summary>
		[SerializeField]
		private Animator _AnimNormal;

		/// <summary>
		/// Activated when an exchange connection completes, and deactivated once its Animator's
		/// Play state reaches normalized time 1.
		/// </summary>
		[SerializeField]
		private GameObject _EffectMove;

		/// <summary>
		/// Activated after the move effect ends; nothing here deactivates it again.
		/// </summary>
		[SerializeField]
		private GameObject _EffectExp;

		/// <summary>
		/// チケット獲得数
		/// </summary>
		private static int _AdTicketCount;

		/// <summary>
		/// 初期化
		/// </summary>
		void Start()
		{
			// ストリーム

			// ボーナスチケット生成
			var streamGenerate = new Subject<Unit>();

			// 保存
			var streamSave = new Subject<Unit>();

			// チケット取得
			var streamGetTicket = new Subject<Unit>();

			// ボーナスゲーム開始時間
			var timer = new TimerUnit();

			// チケットリスト
			var tickets = new List<BonusTicket>();

			// フィーバー中か
			var isFever = false;

			// チケットリスト取得
			transform.GetComponentsInChildren<BonusTicket>().ToList().ForEach(x =>
			{
				// Every ticket's tap feeds the single get-ticket subject, so collection works the
				// same for every slot; its handler is attached later in Start, before any tap can
				// arrive.
				x.OnStreamTap().Subscribe(_ =>
				{
					// 取得ストリーム
					streamGetTicket?.OnNext(Unit.Default);
				});
				// List order defines slot indices, and the saved IsBonusTickets flags are matched
				// to tickets by this index.
				tickets.Add(x);
			});

			// Gates the update loop so that no ticket is generated before first-visit setup or
			// restore has run.
			var isRunning = false;

			// ボーナスシーン取得
			var bonus = GameObject.FindWithTag("Bonus").GetComponent<LansaNo.App.Scene.Bonus>();

			// Take(1) makes the seeding or restore run once, even if the scene signals readiness
			// again.
			bonus.OnStreamPrepared().Take(1).Subscribe(_ =>
			{
				// 初回訪問時
				if (!SaveManager.Instance.Bonus.IsBonusVisited)
				{
					// 保存
					SaveManager.Instance.Bonus.IsBonusVisited = true;

					// 初回訪問ポップアップ
					UIManager.Instance.Show(nameof(FirstVisitedPresenter));

					// フィーバー生成時間登録
					timer = new TimerUnit(TimeManager.Instance.NowTime);

					// チケット初期生成
					Enumerable.Range(0, _DataBonus.FirstSetNum).ToList().ForEach(__ =>
					{
						// Each emission places at most one ticket, so FirstSetNum emissions fill
						// up to that many empty slots.
						streamGenerate?.OnNext(Unit.Default);
					});

					// 保存
					streamSave?.OnNext(Unit.Default);
				}
				else
				{
					// チケット生成時間読み込み
					timer.Load(SaveManager.Instance.Bonus.GenerationTicks);

					// 保存チケット記載
					Enumerable.Range(0, tickets.Count).Where(x => SaveManager.Instance.Bonus.IsBonusTickets[x]).ToList().ForEach(x =>
					{
						// Restores tickets whose saved flag is set; the save handler writes one
						// flag per ticket in this same order.
						tickets[x].Appear();
					});
				}

				// Set after either branch, so the timer has been created or loaded before the
				// first interval check.
				isRunning = true;
			});

			// Set by the Vip stream; like isFever, it selects the fever interval.
			var isVip = false;

			// 更新処理
			this.UpdateAsObservable().
			Where(_ => isRunning).
			// 生成までの時間を更新
			Select(_ => isFever | isVip ? _DataBonus.IntervalGenerateFeverSec : _DataBonus.IntervalGenerateSec).
			Where(x => TimeManager.Instance.NowTime - timer >= x).
			Subscribe(x =>
			{
				// 生成数
				var num = Mathf.Min(Mathf.FloorToInt((TimeManager.Instance.NowTime - timer) / x), tickets.Count);

				// 最大数以下の場合は生成
				if (num > 0)
				{
					// チケット生成
					Enumerable.Range(0, num).ToList().ForEach(__ =>
					{
						// A request beyond the number of empty slots places nothing, because the
						// generate handler only uses empty slots.
						streamGenerate?.OnNext(Unit.Default);
					});

					// With a 60 second interval and 150 seconds elapsed, num is 2, two tickets are
					// requested and the timer moves forward 120 seconds, keeping the 30 second
					// remainder; when num is capped at tickets.Count, the timer restarts from now
					// and any extra elapsed time is dropped.
					if (num == tickets.Count)
					{
						// 時間をリセット
						timer = new TimerUnit(TimeManager.Instance.NowTime);
					}
					else
					{
						// 時間を足す
						timer += x * num;
					}

					// 保存
					streamSave?.OnNext(Unit.Default);
				}
			});

			/// チケット生成
			streamGenerate.Subscribe(_ =>
			{
				// まだボーナスチケットが置かれていない数
				var count = tickets.Count(x => !x.IsEnable);

				// 置かれていない数より大きい場合
				if ((count > 0) && (tickets.Count - count < tickets.Count))
				{
					// 表示するチケット選択
					var select = Utility.Utility.GetRandom(count);

					// チケット分反復
					foreach (var ticket in tickets)
					{
						// ボーナスチケットが置かれていない場合
						if (!ticket.IsEnable)
						{
							// チケットを選択した場合
							if (select == 0)
							{
								// 表示
								ticket.Appear();

								// Select counts down over empty tickets only, in list order; for
								// example, with select 1 the second empty ticket appears.
								break;
							}
							else
							{
								// カウントを減らして次へ
								--select;
							}
						}
					}
				}
			});

			/// チケット取得
			streamGetTicket.Subscribe(_ =>
			{
				// ガチャ
				var gacha = SaveManager.Instance.Gacha;

				// ノーマルチケット追加
				gacha.TicketNormalAdd++;

				// Clamps the pending count at zero before it is compared or sent.
				gacha.TicketNormalAdd = Mathf.Max(gacha.TicketNormalAdd, 0);

				// チケット獲得アニメ
				_AnimNormal.SetTrigger("IsPlay");

				// ノーマルチケットが所定数を超えた場合
				if (gacha.TicketNormal >= _DataBonus.ExchangeNormalToGoldNum)
				{
					// 接続開始
					ConnectionManager.Instance.BeginConnect();

					// ノーマルチケットの分だけ
					var streamExchange = ApiManager.Instance.Ticket(-gacha.TicketNormalRaw, 1, () =>
					{
						// Runs as the API call's callback: it clears the pending count and saves.
						gacha.TicketNormalAdd = 0;
						// 保存
						SaveManager.Instance.Save();
					});

					// Only completion is handled: it ends the connection state and starts the move
					// effect, whose finish then starts the gold ticket animation.
					ConnectionManager.Instance.Connect(streamExchange).Take(1).Subscribe(_ =>
					{

					}, () =>
					{
						// 接続終了
						ConnectionManager.Instance.EndConnect();

						_EffectMove.SetActive(true);

						// Waits on the effect Animator's state machine behaviour until the Play
						// state reaches normalized time 1, then swaps to the explosion effect
						// exactly once.
						_EffectMove.GetComponent<Animator>().GetBehaviour<ObservableStateMachineTrigger>().OnStateUpdateAsObservable()
						.Where(x => x.StateInfo.IsName("Play"))
						.Where(x => x.StateInfo.normalizedTime >= 1.0f)
						.Take(1)
						.Subscribe(__ =>
						{
							_EffectMove.SetActive(false);

							_EffectExp.SetActive(true);

							// ゴールドチケット獲得アニメ
							_AnimGold.SetTrigger("IsPlay");
						});
					}).AddTo(this);

					// SE再生
					SoundManager.Instance.PlaySe(SoundManager.Se.BonusExchange);
				}
				else
				{
					// Below the exchange threshold, taps accumulate locally and are sent to the
					// server in a batch once ten are pending.
					if (gacha.TicketNormalAdd >= 10)
					{
						// 接続開始
						ConnectionManager.Instance.BeginConnect();

						// ノーマルチケットの分だけ
						var streamAdd = ApiManager.Instance.Ticket(gacha.TicketNormalAdd, 0, () =>
						{
							gacha.TicketNormalAdd = 0;
							// 保存
							SaveManager.Instance.Save();
						});

						// 接続
						ConnectionManager.Instance.Connect(streamAdd).Take(1).Subscribe(_ =>
						{

						}, () =>
						{
							// 接続終了
							ConnectionManager.Instance.EndConnect();
						}).AddTo(this);
					}
				}

				// 保存
				streamSave?.OnNext(Unit.Default);

				// 広告フラグ
				_AdTicketCount++;

				// 一定数以上の場合
				if (_AdTicketCount >= _DataSystem.AdInterstitialBonusCount)
				{
					// ボーナスチケットが1つも表示されていない場合
					if (!tickets.Any(x => x.IsShow))
					{
						// インタースティシャル広告
						AdInterstitial.Show();

						// カウントを0に
						_AdTicketCount = 0;
					}
				}
			});

			// 保存
			streamSave.Subscribe(_ =>
			{
				// 保存
				var save = SaveManager.Instance.Bonus;

				// 生成時間を記録
				save.GenerationTicks = timer.Save();

				// 保存領域をクリア
				save.IsBonusTickets.Clear();

				// 保存
				Enumerable.Range(0, tickets.Count).ToList().ForEach(x =>
				{
					// 記録
					save.IsBonusTickets.Add(tickets[x].IsShow);
				});

				// 保存
				SaveManager.Instance.Save();
			});

			// フィーバーストリーム（バトルシーン側で連携）
			bonus.OnStreamFever().Subscribe(x =>
			{
				// The update loop reads this every frame, so a fever change affects the interval
				// at the next check.
				isFever = x;
			});


			// VIPストリーム
			GameObject.FindWithTag("Vip").GetComponent<Vip>().OnStreamVip().Subscribe(x =>
			{
				// Read by the update loop in the same way as isFever.
				isVip = x;
			}).AddTo(this);

		}
	}
}
