/*
 * Fills one login bonus day cell. It shows the day number and quantity, marks days up to the
 * current one as done, and animates the mark on the current day. It then picks the reward sprite
 * from substrings in the item code.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core;
using LansaNo.App.Network;
using LansaNo.Utility;

namespace LansaNo.App.Presenter
{
	public class LoginBonusItem : MonoBehaviour
	{
		[SerializeField]
		private Text _TextTimes;

		[SerializeField]
		private Image _ImageGoods;

		[SerializeField]
		private Text _TextNum;

		[SerializeField]
		private Image _ImageDone;

        [SerializeField]
		private Sprite _SpriteVoiceImage;

        [SerializeField]
		private Sprite _SpriteMedal;

        [SerializeField]
		private Sprite _SpriteTicketNormal;

        [SerializeField]
		private Sprite _SpriteTicketGold;

        [SerializeField]
		private Sprite _SpriteTicketGame;


        /// <summary>
        /// 設定.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="current"></param>
        public void Set(Api.LoginBonusItem item, int current)
		{
			// D2 pads to two digits, so day 3 shows "03".
			_TextTimes.text = string.Format("{0:D2}", item.number);
			_TextNum.text = TextData.Get("LoginBonus2").Replace("{n}", string.Format("{0:D2}", item.quantity));

			// The done mark shows for every day whose number is at most current; only the day
			// equal to current gets the animation.
			_ImageDone.gameObject.SetActive(item.number <= current);
			if (item.number == current) {
				// Starts the mark at 1.5 times its size and eases it down to normal size over 0.5
				// seconds.
				_ImageDone.transform.localScale = Vector3.one * 1.5f;
				LeanTween.scale(_ImageDone.gameObject, Vector3.one, 0.5f).setEaseInQuint();
			}

			// As in the get popup, the first substring that matches wins, and a code with no match
			// leaves the prefab's sprite.
			if (item.code.IndexOf(Gacha.Define.CodeVoiceimage) >= 0) {
				_ImageGoods.sprite = _SpriteVoiceImage;
                _ImageGoods.transform.SetLocalPositionY(-25f);
			} else if (item.code.IndexOf(Gacha.Define.CodeMedal) >= 0) {
				_ImageGoods.sprite = _SpriteMedal;
			} else if (item.code.IndexOf(Gacha.Define.CodeTicketNormal) >= 0) {
				_ImageGoods.sprite = _SpriteTicketNormal;
			} else if (item.code.IndexOf(Gacha.Define.CodeTicketGold) >= 0) {
				_ImageGoods.sprite = _SpriteTicketGold;
			} else if (item.code.IndexOf(Gacha.Define.CodeTicketExchange) >= 0) {
				_ImageGoods.sprite = _SpriteTicketGame;
			}
		}
	}
}
