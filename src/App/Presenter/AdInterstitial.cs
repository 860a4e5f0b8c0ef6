/*
 * Shows an interstitial ad after every configured number of game overs, keeping the running count
 * in the save data.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LansaNo.Utility;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Data;
using UnityEngine.EventSystems;
using DG.Tweening;
using LansaNo.App.Manager;
using UnityEngine.Events;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// ゲームオーバー時のインタースティシャル広告
    /// </summary>
    public class AdInterstitial : MonoBehaviour
	{
		/// <summary>
		/// データ領域
		/// </summary>
		[SerializeField]
		private DataSystem _DataSystem;

		/// <summary>
		/// 初期化
		/// </summary>
		void Start()
		{
			// ゲームオーバーの場合
			GameController.Instance.StreamStatus.Where(x => x == GameStatus.GameOver).Subscribe(_ =>
			{
				var save = SaveManager.Instance;

				save.Ad.InterstitialCount++;

				// With an interval of 3, the third game over resets the count to 0, saves, and
				// shows the ad; the counts before that only change the count in memory.
				if (save.Ad.InterstitialCount >= _DataSystem.AdInterstitialInterval)
				{
					save.Ad.InterstitialCount = 0;

					// 保存
					save.Save();

					// インタースティシャル広告
					Ad.AdInterstitial.Show();
				}
			}).AddTo(this);
		}
	}
}
