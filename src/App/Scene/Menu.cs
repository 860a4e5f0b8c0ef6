/*
 * Menu scene that sends each button press to a scene change. It plays the menu BGM. It guards
 * against double transitions. It reveals the gacha, bonus and present buttons step by step,
 * according to the saved MenuProcess stage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LansaNo.App.Manager;
using LansaNo.Core;

namespace LansaNo.App.Scene
{
public class Menu : Base
{
	[SerializeField]
	private Button _BtnBack;
	[SerializeField]
	private Button _BtnSelect;
	[SerializeField]
	private Button _BtnGacha;
	[SerializeField]
	private Button _BtnBonus;
	[SerializeField]
	private Button _BtnPresent;

	void Start()
	{
		SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Menu, 1.0f);

		// Once a transition starts, further presses are ignored until SceneManager reports a
		// change back to the Menu scene, which resets the flag.
		var isTransition = false;

		// Action
		UnityEngine.Events.UnityAction<Type, bool> transition = (type, single) =>
		{
			if (isTransition) { return; }
			isTransition = true;

			// The scene name is the target class name, so each target scene must be named like its
			// class (Top, Select, Gacha, Bonus, Collection).
			SceneManager.Instance.Change(
				name: type.Name,
				isSingle: single);

			SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
		};

		// Menuシーンに戻ったらisTransitionをfalseに変更
		SceneManager.Instance.OnChangeScene()
			.Where(x => x.Name.Equals(nameof(Menu)))
			.Subscribe(_ => isTransition = false)
			.AddTo(this);


		// バックボタン
		_BtnBack.OnClickAsObservable()
			.ThrottleFirst(TimeSpan.FromSeconds(value: 0.1f))
			.Subscribe(_ => transition(typeof(Top), false));

		// ステージボタン
		_BtnSelect.OnClickAsObservable()
			.ThrottleFirst(TimeSpan.FromSeconds(value: 0.1f))
			.Subscribe(_ => transition(typeof(Select), false));

		// ガシャボタン
		_BtnGacha.OnClickAsObservable()
			.ThrottleFirst(TimeSpan.FromSeconds(value: 0.1f))
			.Subscribe(_ => transition(typeof(Gacha), true));

		// ボーナスボタン
		_BtnBonus.OnClickAsObservable()
			.ThrottleFirst(TimeSpan.FromSeconds(value: 0.1f))
			.Subscribe(_ => transition(typeof(Bonus), true));

		// プレゼントボタン
		_BtnPresent.OnClickAsObservable()
			.ThrottleFirst(TimeSpan.FromSeconds(value: 0.1f))
			.Subscribe(_ => transition(typeof(Collection), true));

		// ガシャ回したら上記機能ボタンが表示される

		var activeObject = new UnityEngine.Events.UnityAction<GameObject>(go =>
		{
			go.SetActive(true);
			go.GetComponent<Animator>().enabled = true;
			go.SetActiveChild(true);
		});
		// UnLockedGacha reveals only the gacha button and hides bonus and present. UnLockedBonus,
		// set after the first gacha, reveals bonus and present. Any other value leaves the buttons
		// as they are.
		switch (SaveManager.Instance.Config.MenuProcess)
		{
			case SaveManager.MenuProcessType.UnLockedGacha:
				activeObject(_BtnGacha.gameObject);

				_BtnBonus.gameObject.SetActive(false);
				_BtnPresent.gameObject.SetActive(false);
				break;

			case SaveManager.MenuProcessType.UnLockedBonus:
				activeObject(_BtnBonus.gameObject);
				activeObject(_BtnPresent.gameObject);

				// Moving on to UnLockedAll and saving makes the unlock reveal run only on the
				// first Menu visit after the first gacha.
				SaveManager.Instance.Config.MenuProcess = SaveManager.MenuProcessType.UnLockedAll;
				SaveManager.Instance.Save();
				break;
        }
    }

}

}
