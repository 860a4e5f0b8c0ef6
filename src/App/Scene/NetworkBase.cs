/*
 * Base for scenes that need the server. Init starts Run, which steps through login, login bonus,
 * ticket sync and campaign fetch in order. Each step waits for its first response before the next
 * one starts. Run then calls the subclass's StartScene and ends the connection. It shows the
 * campaign, game and login-bonus popups one at a time, waiting for each to close, and finally
 * calls PreparedScene.
 */
using UnityEngine;
using System.Collections;
using LansaNo.App.Presenter;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.Core;
using LansaNo.Core.UI;
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections.Generic;
using CampaignData = LansaNo.App.Gacha.CampaignData;

namespace LansaNo.App.Scene
{

/// <summary>
/// 通信が必要なシーンはこれを継承させ、StartSceneを上書きして使用する
/// </summary>
public class NetworkBase : Base
{
	/// <summary>
	/// シーンの初期化
	/// </summary>
	protected override void Init()
	{
		// Subclasses that override Init and skip base.Init also skip Run and all network startup.
		base.Init();

		StartCoroutine(Run());
    }

	/// <summary>
	/// 通信が必要な類の初期化
	/// </summary>
	/// <returns></returns>
	protected virtual IEnumerator StartScene()
	{
		yield return null;
    }

	protected virtual void PreparedScene() { }

	private IEnumerator Run()
	{
		yield return null;

		Singleton<ConnectionManager>.Instance.BeginConnect();

		// ログイン
		yield return Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.Login())
			.Take(count: 1)
			.ToYieldInstruction()
			.AddTo(this);

		// ログインボーナス
		var loginBonusCount = SaveManager.Instance.LoginBonus.Count;
		// loginBonusCount was read before this call, so a count changed by the server can be
		// detected later even when Check(now) is false.
		yield return Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.LoginBonus())
			.Take(count: 1)
			.ToYieldInstruction()
			.AddTo(this);

		// コインの追加と消費
		var ticket = Singleton<ApiManager>.Instance.Ticket(
				normal: 0,
				gold: Mathf.Max(a: SaveManager.Instance.Gacha.TicketGoldAdd, b: 0),
				cb: () =>
				{
					// The pending gold amount is cleared and saved only when it was positive, so a
					// value of zero or less leaves the save untouched.
					if (0 < SaveManager.Instance.Gacha.TicketGoldAdd)
                    {
						SaveManager.Instance.Gacha.TicketGoldAdd = 0;
						SaveManager.Instance.Save();
                    }
                });
		yield return Singleton<ConnectionManager>.Instance.Connect(ticket)
			.Take(count: 1)
			.ToYieldInstruction()
			.AddTo(this);

		CampaignData campaignData = null;
		// Subscribing before the campaign request lets SetData's result land in campaignData,
		// which the popups below read.
		GameObject.FindWithTag("Campaign").GetComponent<Campaign>().OnStream()
			.Subscribe(x => campaignData = x)
			.AddTo(this);

		yield return Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.Campaign(x => GameObject.FindWithTag("Campaign").GetComponent<Campaign>().SetData(x)))
			.Take(1)
			.ToYieldInstruction()
			.AddTo(this);

		Debug.Log("startScene");
		// Subclass work runs inside the open connection; EndConnect follows it.
		yield return StartScene();

		Singleton<ConnectionManager>.Instance.EndConnect();

		//
		// キャンペーン告知のポップアップ
		//
		if (campaignData != null
			&& campaignData.Campaign != null)
		{
			var isNext = false;
			// A campaign_id that differs from the saved one shows the popup and stores the new id.
			// With no campaign, the popup shows when Campaign.Check accepts LimitDate.
			if (campaignData.Campaign.campaign != null
				&& campaignData.Campaign.campaign.campaign_id != SaveManager.Instance.Campaign.Id)
			{
				//
				// campaign_id に変更がある場合は表示する
				//
				isNext = true;
				SaveManager.Instance.Campaign.Id = campaignData.Campaign.campaign.campaign_id;
			}
			else if (campaignData.Campaign.campaign == null
				&& SaveManager.Instance.Campaign.Check(date: campaignData.LimitDate))
			{
				//
				// campaign ではなく、次の日付になっていたら
				//
				isNext = true;
			}

			if (isNext)
			{
				SaveManager.Instance.Save();

				//
				// キャンペーン案内ポップアップを開く
				//
				isNext = false;
				var param = new PopupParam();
				param.SetClose(closeCommand: () => isNext = true);
				UIManager.Instance.Show(name: nameof(CampaignPresenter), param: param);

				while (!isNext) { yield return null; }
			}

			//
			// ゲーム告知のポップアップ
			//
			if (Config.IsShowGameCampaign)
			{
				Config.IsShowGameCampaign = false;

				if (campaignData.Campaign.campaign == null)
				{
					SaveManager.Instance.Campaign.IsNotAccepted = false;
					SaveManager.Instance.Save();
				}
				else
				{
					// The game popup shows only when the platinum tickets reach the campaign's
					// exchange count, e.g. 5 tickets against a count of 5.
					if (SaveManager.Instance.Gacha.TicketPlatinum >= campaignData.Campaign.exchange_console.count)
					{
						var param = new PopupParam();
						var isNextGame = false;
						param.SetClose(closeCommand: () => isNextGame = true);
						UIManager.Instance.Show(name: nameof(GetGamePresenter), param: param);

						while (!isNextGame) { yield return null; }
					}
				}
			}
		}

		//
		// ログインボーナスのポップアップ
		//

		var now = TimeManager.Instance.NowDateTime;
		Debug.Log($"login {now}");
		// Shows the popup if Check(now) accepts the date or the server changed the count, e.g. 3
		// before login and 4 after.
		if (SaveManager.Instance.LoginBonus.Check(now) || loginBonusCount != SaveManager.Instance.LoginBonus.Count)
		{
			SaveManager.Instance.Save();

			var paramLogin = new LoginBonusPresenter.Data();
			paramLogin.Count = SaveManager.Instance.LoginBonus.Count;
			yield return Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.LoginBonusList(
					x => paramLogin.ItemList = x))
				.Take(count: 1)
				.ToYieldInstruction()
				.AddTo(this);

			var isNext = false;

			var paramPresent = new PopupParam();
			paramPresent.SetParam(paramLogin);
			paramPresent.SetClose(closeCommand: () => isNext = true);
			UIManager.Instance.Show(name: nameof(LoginBonusPresenter), param: paramPresent);

			while (!isNext) { yield return null; }
		}

		Debug.Log("preparedScene");
		// Called last, after every popup has been closed.
		PreparedScene();
	}

}

}
