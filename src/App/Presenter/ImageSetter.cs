/*
 * Picks this object's image sprite once, on Awake, from the app language. Both plain and
 * simplified Chinese use the cn sprite, traditional Chinese uses tw, and any language without its
 * own case falls back to the English sprite.
 */
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Presenter
{
	public class ImageSetter : MonoBehaviour
	{
		[SerializeField]
		private Sprite _Sprite_ja;
		[SerializeField]
		private Sprite _Sprite_en;
		[SerializeField]
		private Sprite _Sprite_cn;
		[SerializeField]
		private Sprite _Sprite_tw;
		[SerializeField]
		private Sprite _Sprite_fr;
		[SerializeField]
		private Sprite _Sprite_kr;

		private void Awake()
		{
			switch (AppLanguage.Language)
			{
				case SystemLanguage.Japanese:
					gameObject.GetImage().sprite = _Sprite_ja;
					break;

				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					gameObject.GetImage().sprite = _Sprite_cn;
					break;

				case SystemLanguage.ChineseTraditional:
					gameObject.GetImage().sprite = _Sprite_tw;
					break;

				case SystemLanguage.French:
					gameObject.GetImage().sprite = _Sprite_fr;
					break;

				case SystemLanguage.Korean:
					gameObject.GetImage().sprite = _Sprite_kr;
					break;

				default:
					gameObject.GetImage().sprite = _Sprite_en;
					break;
			}
		}
	}
}
