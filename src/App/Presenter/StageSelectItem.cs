/*
 * Shows one stage button in the stage select list. Set stores its list position, stage number and
 * level. Start then reads the save entry for that stage to show lock, clear and star states and to
 * pick a background. A click loads the scene named Stage plus the stage number.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

using KoganeUnityLib;

using LansaNo.Core;
using LansaNo.App.Scene;
using LansaNo.App.Network;

using LansaNo.App.Manager;
using LansaNo.App.Action;


namespace LansaNo.App.Presenter {
	public class StageSelectItem : MonoBehaviour {
		[SerializeField] private Sprite[] SpritePattern;
		[SerializeField] private Image _Bg;
		[SerializeField] private Button _Button;
		[SerializeField] private Text _Text;
		[SerializeField] private Text _TextNum;
		[SerializeField] private GameObject _Clear;
		[SerializeField] private GameObject _Lock;

		[SerializeField] private GameObject StarLayout;
		[SerializeField] private Image[] _StarImage;
		[SerializeField] private Sprite _StarSprite;

		private Stage.Level Level;
		private int _Index;
		private int _StageNo;

		private void Start () {
			// Set must have run by now, or _StageNo is still 0 and the wrong save entry is read.
			var save = SaveManager.Instance.Game.Stage[_StageNo];
			var isLock = !save.IsRelease;

			_Text.text = $"{_Index + 1}";
			_Text.color = isLock ? _Text.color : Color.white;

			// アンロックか否か
			if (isLock) {
				_Clear.SetActive(false);
				_Button.interactable = false;
			}
			else {
				_Lock.SetActive (false);
				_Clear.SetActive(save.IsClear);

				// Levelのアセット指定
				int spriteIndex = 0;
				if (Level != Stage.Level.DEBUG) {
					// Two sprites per level, alternating by position: for a level of integer value
					// 2 and _Index 3, the index is 1 + 2 = 3.
					spriteIndex = (_Index % 2) + (((int)Level - 1) * 2);
				}
				else {
					spriteIndex = (_Index % 2);
				}
				_Bg.sprite = SpritePattern[spriteIndex];

			}

			// スター表示
			_StarImage.ForEach((img, index) => {
				// Star slot n lights up only when StarCoin contains n.
				if (img.gameObject.activeInHierarchy && save.StarCoin.Exists(x => x.Equals(index))) {
					img.sprite = _StarSprite;
				}
			});

			_Button.OnClickAsObservable ()
				.ThrottleFirst (TimeSpan.FromSeconds (0.1f))
				.Subscribe (_ => {
					SoundManager.Instance?.PlaySe (SoundManager.Se.Decide);
					// Stage numbers are reported 1-based.
					Sdk.Adbrix.FirstTimeExperience (Sdk.Adbrix.Type.Select, Level, _Index + 1);
					Sdk.Adbrix.Retention (Sdk.Adbrix.Type.Select, Level, _Index + 1);
					Singleton<SceneManager>.Instance?.Change ($"Stage{_StageNo}", true);
				});
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Set (int index, int stageNo, Stage.Level level) {
			_Index = index;
			_StageNo = stageNo;
			Level = level;
		}
	}
}
