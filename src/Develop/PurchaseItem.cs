/*
 * Development version of the gacha purchase panel, hidden on Awake. Its first child Button,
 * inactive ones included, posts a gold ticket for _Num and ignores clicks within 0.1 s of the last
 * handled one.
 */
namespace LansaNo.Develop{
	using DG.Tweening;
	using UnityEngine;
	using System;
	using LansaNo.Core;
	using LansaNo.App.Gacha;
	using UnityEngine.UI;
	using UniRx;

	/// <summary>
	///練習場購入パネル
	/// </summary>
	public class PurchaseItem: LansaNo.App.Gacha.PurchaseItem {

		void Awake()
		{
			gameObject.SetActive(false);
		}

		private void Start() {
			GetComponentInChildren<Button>(true).OnClickAsObservable()		
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Subscribe(_ =>
				{
					//金券
					PostGoldTicket(_Num);
				});
		}
	}
}
