/*
 * Fills a UI Text, or a TextMesh, with the TextData entry for _VariableName in the current app
 * language. When the per-language Setting for that language is marked set up, its position and
 * font scale are applied first. For TextMesh content with dot tags, a child copy is added that
 * draws a row of dots under the tagged characters, and the tags are stripped from the visible
 * text.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using KoganeUnityLib;

using LansaNo.Core;
using LansaNo.App.Action;
using LansaNo.App.Manager;
using LansaNo.Utility;

namespace LansaNo.App.Presenter {
	/// <summary>
	/// テキスト設定
	/// </summary>
	public class TextSetter : MonoBehaviour {
		public const string KeyLanguage = "Language";

		[SerializeField]
		private string _VariableName = ""; // テキストデータベースのキー名

		/// <summary>
		/// Order matters: _LanguageNum returns these integer values and SetText converts them back,
		/// so adding a language means updating both.
		/// </summary>
		public enum Language {
			English = 0,
			Japanese,
			Chinese,
			Formosan,
			French,
			Korean,
		};
		[System.Serializable]
		public class Setting {
			public bool _SetUp = false;
			public float _FontScale = 0f;
			public Vector2 _Position = Vector2.zero;
		}
		// 言語ごとの設定
		[SerializeField, HideInInspector]
		private Setting _English = new Setting { _SetUp = false, _FontScale = 0f, _Position = Vector2.zero };
		[SerializeField, HideInInspector]
		private Setting _Japanese = new Setting { _SetUp = false, _FontScale = 0f, _Position = Vector2.zero };
		[SerializeField, HideInInspector]
		private Setting _Chinese = new Setting { _SetUp = false, _FontScale = 0f, _Position = Vector2.zero };
		[SerializeField, HideInInspector]
		private Setting _Formosan = new Setting { _SetUp = false, _FontScale = 0f, _Position = Vector2.zero };
		[SerializeField, HideInInspector]
		private Setting _French = new Setting { _SetUp = false, _FontScale = 0f, _Position = Vector2.zero };
		[SerializeField, HideInInspector]
		private Setting _Korean = new Setting { _SetUp = false, _FontScale = 0f, _Position = Vector2.zero };
		[SerializeField, HideInInspector]
		private Language LanguageType;

		/// <summary>
		/// Any value past French, including Korean, falls to _Korean.
		/// </summary>
		private Setting _LangSetting(Language lang) {
			switch (lang) {
				case Language.English:
					return _English;
				case Language.Japanese:
					return _Japanese;
				case Language.Chinese:
					return _Chinese;
				case Language.Formosan:
					return _Formosan;
				case Language.French:
					return _French;
				default:
					return _Korean;
			}
		}

        /// <summary>
        /// Suffix for the current language; any language not listed yields an empty string.
        /// </summary>
        public static string LangCode {
            get {
                switch(AppLanguage.Language) {
                    case SystemLanguage.Japanese:
                        return "_jp";
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseSimplified:
                        return "_cn";
                    case SystemLanguage.ChineseTraditional:
                        return "_tw";
                    case SystemLanguage.French:
                        return "_fr";
                    case SystemLanguage.Korean:
                        return "_kr";
                    default:
                        return "";
                }
            }
        }
		private int _LanguageNum {
			get {
				switch (AppLanguage.Language) { // 言語別でオブジェクトの位置を変更する
					case SystemLanguage.Japanese:
						return 1;	// _Japanese
					case SystemLanguage.Chinese:
					case SystemLanguage.ChineseSimplified:
						return 2;	// _Chinese
					case SystemLanguage.ChineseTraditional:
						return 3;	// _Formosan
					case SystemLanguage.French:
						return 4;	// _French
					case SystemLanguage.Korean:
						return 5;	// _Korean
					default:
						return 0;	// _English
				 }
			}
		}

		private void Awake () {

		}

		private void Start () {
			SetText ();
		}

		/// <summary>
		/// オブジェクト用の言語別テキスト設定
		/// </summary>
		public void SetText () {
			// Converts the 0 to 5 number into the enum so the matching Setting is picked.
			var type = (Language)System.Enum.ToObject(typeof(Language), _LanguageNum);

			if (_LangSetting (type)._SetUp) {
				transform.localPosition = _LangSetting (type)._Position;
				var scale = _LangSetting (type)._FontScale;
				if (gameObject.HasComponent<TextMeshScalable> ()) {
					GetComponent<TextMeshScalable> ().FontScale = scale;
				}
				else {
					// Text has an integer size, so a scale of 24.7 becomes 24.
					GetComponent<Text> ().fontSize = (int)scale;
				}
			}
			string text = TextData.Get (_VariableName);
			// When GetText finds a text component, its text is set directly. Otherwise only a
			// TextMesh gets the dot processing, and with neither nothing is shown.
			if (gameObject.GetText ()) {
				gameObject.GetText ().text = text;
			}
			else {
				if (GetComponent<TextMesh> ()) {
					SetTextMesh (text);
				}
			}
		}

		/// <summary>
		/// TextMeshのテキスト設定
		/// </summary>
		private void SetTextMesh (string org) {
			// Inserts "/" after the first character of the end tag to form the closing tag that is
			// searched for and stripped below.
			string dot_end = Tag.Info.Dot.End.Insert (1, "/");
			int start_index = org.IndexOf (Tag.Info.Dot.Start);
			if (start_index >= 0) {
				StringBuilder dots = new StringBuilder ();
				int pos = 0;
				int end_index = 0;
				Encoding enc = Encoding.GetEncoding ("Shift_JIS");
				string mes = "";
				// Each pass adds spacing for the untagged span before a start tag, then one dot
				// per tagged character. For example, "ab", start tag, "cd", closing tag, "e"
				// yields two spaces, two dots and one space.
				do {
					mes = org.Substring (pos, start_index - pos);
					// Characters taking two bytes in Shift_JIS get a full-width space so the dots
					// line up under wide glyphs; newlines are kept so rows stay aligned.
					foreach (var ch in mes) {
						if (ch == '\n') {
							// 改行無改善
							dots.Append ('\n');
						}
						else {
							// 先頭個数分、全角空白スペース
							dots.Append ((enc.GetByteCount (ch.ToString ()) == 2) ? '　' : ' ');
						}
					}
					// タグ
					pos = start_index + Tag.Info.Dot.Start.Length;
					end_index = org.IndexOf (dot_end, pos);
					// With no closing tag the loop stops, and the rest after the start tag is
					// treated as plain text.
					if (end_index < 0) break;                  // 終了処理
					mes = org.Substring (pos, end_index - pos);
					foreach (var i in Enumerable.Range (0, mes.Length)) {
						dots.Append ("・");
					}

					pos = end_index + dot_end.Length;
					start_index = org.IndexOf (Tag.Info.Dot.Start, pos);
				} while (start_index >= 0);
				mes = org.Substring (pos, org.Length - pos);
				foreach (var ch in mes) {
					if (ch == '\n') {
						// 改行無改善
						dots.Append ('\n');
					}
					else {
						// 先頭個数分、全角空白スペース
						dots.Append ((enc.GetByteCount (ch.ToString ()) == 2) ? '　' : ' ');
					}
				}

				// 文字下に位置設定
				var obj = Instantiate (gameObject, transform);
				// The clone copies this object as a child raised 6.5 units. The TextSetter is
				// removed from the clone, leaving only the dot string set below.
				obj.name = "Dot";
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = new Vector3 (0f, 6.5f, 0f);
				Destroy (obj.GetComponent<TextSetter> ());
				obj.GetComponent<TextMesh> ().text = dots.ToString ();

				// Stripping tags after building the dots leaves the visible text matching the dot
				// row character for character.
				org = org.Replace (Tag.Info.Dot.Start, string.Empty);
				org = org.Replace (dot_end, string.Empty);
			}
			GetComponent<TextMesh> ().text = org;
		}
	}
}
