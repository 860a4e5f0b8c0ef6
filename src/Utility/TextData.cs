namespace LansaNo.Utility
{
    using System.Collections.Generic;
    using LansaNo.App;
    using LitJson;
    using UnityEngine;

    /// <summary>
    /// The game's text table, by language and key (a JSON text asset: {"Japanese": {"Key": "text"}}).
    /// Get answers in the device language, else in English (as TextSetter and ImageSetter
    /// fall back), else the key itself: never null.
    /// </summary>
    public class TextData : MonoBehaviour
    {
        const string DefaultLanguage = "English";

        [SerializeField] TextAsset _Table = null;

        bool _IsOwner;

        static Dictionary<string, Dictionary<string, string>> _Texts = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>True while a TextData object is loaded.</summary>
        public static bool IsInstancing { get; private set; }

        void Awake()
        {
            if (IsInstancing)
            {
                Destroy(gameObject);
                return;
            }
            IsInstancing = true;
            _IsOwner = true;
            DontDestroyOnLoad(gameObject);
            if (_Table != null)
            {
                _Texts = JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(_Table.text);
            }
        }

        void OnDestroy()
        {
            if (_IsOwner)
            {
                IsInstancing = false;
            }
        }

        public static string Get(string key)
        {
            string text;
            if (Find(AppLanguage.Language.ToString(), key, out text) || Find(DefaultLanguage, key, out text))
            {
                return text;
            }
            return key ?? "";
        }

        static bool Find(string language, string key, out string text)
        {
            text = null;
            Dictionary<string, string> table;
            return key != null && _Texts.TryGetValue(language, out table) && table.TryGetValue(key, out text);
        }
    }
}
