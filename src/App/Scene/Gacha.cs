/*
 * Runs the gacha scene on top of the shared network startup. When the gacha has been visited
 * before, Init takes the base path, whose coroutine calls StartScene. StartScene fetches medal
 * data and then shows one popup for each unclaimed medal present that is still in its time window.
 * On a first visit, FirstVisited runs a guided flow instead. That flow locks the UI and waits for
 * the intro popup and the first gacha. It then saves progress and reloads the scene, so the reload
 * goes through the normal path.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.AddressableAssets;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.Core.UI;
using LansaNo.Core;
using CapsuleItem = LansaNo.App.Network.Api.CapsuleItem;

namespace LansaNo.App.Scene
{

public class Gacha : NetworkBase
{
	[SerializeField]
	private List<Button> _BtnLockedFirstVisited = null;
	[SerializeField]
	private List<GameObject> _VisibleFirstVisited = null;
	[SerializeField]
	private List<GameObject> _InvisibleFirstVisted = null;

	void Start()
	{
    }

    /// <summary>
    /// IsGachaVisited picks the path; the first-visit flow skips base.Init, so no login or network
    /// calls run until it reloads the scene.
    /// </summary>
    protected override void Init()
	{
		if (SaveManager.Instance.Gacha.IsGachaVisited)
        {
			base.Init();
        }
        else
        {
            StartCoroutine(FirstVisited());
        }
    }

	protected override IEnumerator StartScene()
	{
		// Waits for the first medal response before the unclaimed-present list is read.
		yield return Singleton<ConnectionManager>.Instance.Connect(Singleton<ApiManager>.Instance.Medal())
			.Take(count: 1)
			.ToYieldInstruction()
			.AddTo(this);

		//
		// 非徴収のメダルプレゼントのオブジェクトを確保する
		//
		if (0 < SaveManager.Instance.Gacha.NotAccepted.Count)
		{
			// Completed中にてアプリ側でLoadAssetHandleを保持するため通信は終了する
			Singleton<ConnectionManager>.Instance.EndConnect();

			// Expired entries are removed from the saved list in place. RemoveAt(i--) keeps the
			// index on the element that shifted down: for [expired A, B], i=0 removes A, i becomes
			// -1, then ++i checks B at index 0.
			var notAcceptedTemp = SaveManager.Instance.Gacha.NotAccepted;
			var notAccepedAble = new List<SaveManager.NotAcceptedData>();
			var nowTime = TimeManager.Instance.NowTime;
			for (var i = 0; i < notAcceptedTemp.Count; ++i)
			{
				if (notAcceptedTemp[i].IsInTime(nowTime))
                {
					notAccepedAble.Add(notAcceptedTemp[i]);
				}
				else
				{
					notAcceptedTemp.RemoveAt(i--);
                }
			}
			SaveManager.Instance.Save();

			//
			// 非徴収のメダルプレゼントのポップアップは１つずつ表示する
			//
			foreach (var present in notAccepedAble)
			{
				var capsule = new CapsuleItem()
				{
					code = present.Code,
					name = present.Name,
					id = present.Id,
				};

				// Set only by the popup's close command, so the loop below shows each present's
				// popup only after the previous one is closed.
				var isNext = false;
				Addressables.LoadAsset<GameObject>(
					key: present.Code)
					.Completed += op =>
					{
						// UnityEngine.Object converts to false when null, so a failed load leaves
						// capsule.Item unset but still shows the popup.
						if (op.Result)
						{
							capsule.Item = op.Result.GetComponent<LansaNo.App.Collection.PrefabCollectionItem>();
						}

						var param = new PopupParam();
						param.SetParam(param: capsule);
						param.SetClose(closeCommand: () => isNext = true);
						UIManager.Instance.Show(name: nameof(GachaResultPopup), param: param);
					};

				while (!isNext) { yield return null; }

				// Records the present only after its popup has been closed.
				GachaUtility.RegisteredGotPresent(capsule: capsule);
            }
		}
    }

	/// <summary>
	/// 初回訪問時のガチャ
	/// </summary>
	/// <returns></returns>
	private IEnumerator FirstVisited()
    {
		yield return null;

		// Completed by the intro popup's close command; Take(1) ends the wait on completion even
		// with no value.
		var streamClose = new Subject<Unit>();

		UIManager.Instance.Show(name: nameof(FirstVisitedPresenter), param: null)
			.SetClose(closeCommand: () => streamClose.OnCompleted());

		_BtnLockedFirstVisited.ForEach(action: x => x.interactable = false);
		_VisibleFirstVisited.ForEach(action: x => x.SetActive(true));
		_InvisibleFirstVisted.ForEach(action: x => x.SetActive(false));

		yield return streamClose
						.Take(count: 1)
						.ToYieldInstruction();

		var gachaPresenter = GameObject.FindWithTag(tag: "Gacha")?.
								GetComponent<GachaPresenter>();

		yield return gachaPresenter.OnFinishedGacha()
			.Take(count: 1)
			.ToYieldInstruction();

		SaveManager.Instance.Gacha.IsGachaVisited = true;
		// The Menu scene reads UnLockedBonus to reveal its bonus and present buttons.
		SaveManager.Instance.Config.MenuProcess = SaveManager.MenuProcessType.UnLockedBonus;
		SaveManager.Instance.Save();

		_BtnLockedFirstVisited.ForEach(action: x => x.interactable = true);
		_VisibleFirstVisited.ForEach(action: x => x.SetActive(false));
		_InvisibleFirstVisted.ForEach(action: x => x.SetActive(true));

		yield return null;

		// Reloading now that IsGachaVisited is true sends Init through the normal network startup.
		LansaNo.Core.Singleton<SceneManager>.Instance.Reload();
	}

}

}
