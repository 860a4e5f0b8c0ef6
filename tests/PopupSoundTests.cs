/*
 * These tests drive the launched game through the inherited Launch, Tap, TextOf and Engine
 * helpers. The popup test opens MessagePopup through UIManager with callbacks that each append a
 * tag to one shared list, so the effect of each tap shows as the ordered list of tags. The mute
 * test relaunches to show that the setting survives in PlayerPrefs. The language test switches
 * Application.systemLanguage and restores Japanese afterwards.
 */
using System.Collections.Generic;
using LansaNo.App.Manager;
using LansaNo.App.Presenter;
using LansaNo.Core.UI;
using LansaNo.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    public class PopupSoundTests : GameTest
    {
        /// <summary>
        /// Every callback writes to this list and Open clears it, so each assertion sees only the
        /// calls made since the last popup opened.
        /// </summary>
        readonly List<string> _Calls = new List<string>();

        /// <summary>
        /// Both layers are wired to distinct tags: the message's own Callback0 and Callback1, and
        /// the wrapper's decide, cancel and close handlers. The test can then tell which layer
        /// answered a tap.
        /// </summary>
        PopupParam Callbacks(MessagePopup.PopupParam message)
        {
            message.Callback0 = () => _Calls.Add("0");
            message.Callback1 = () => _Calls.Add("1");
            return new PopupParam().SetParam(message)
                .SetDecide(() => _Calls.Add("decide"))
                .SetCancel(() => _Calls.Add("cancel"))
                .SetClose(() => _Calls.Add("close"));
        }

        void Open(MessagePopup.PopupParam message)
        {
            // The list is cleared before Show so tags from the previous popup don't appear in the
            // next assertion.
            _Calls.Clear();
            UIManager.Instance.Show(nameof(MessagePopup), Callbacks(message));
            // Half a second of engine time lets the popup finish opening before its buttons are
            // tapped.
            Engine.Run(0.5f);
        }

        [Fact]
        public void MessagePopupRunsTheCallbacksOfItsButtons()
        {
            Launch();

            // With ShowType.None there is no center button, so only ButtonClose can end the popup.
            // It runs just the close handler and removes the popup's Root.
            Open(new MessagePopup.PopupParam { ShowType = MessagePopup.ShowType.None, Title = "T", Message = "M" });
            Assert.Equal("M", TextOf("UIManager(Clone)/MessagePopup/Root/_TextMessage"));
            Assert.Null(GameObject.Find("_BtnCenter"));
            Tap("ButtonClose");
            Assert.Equal(new[] { "close" }, _Calls);
            Assert.Null(GameObject.Find("UIManager(Clone)/MessagePopup/Root"));

            // GetParamOne gives one center button labelled "OK", whose tap runs Callback0 and then
            // close.
            Open(MessagePopup.GetParamOne("T", "M"));
            Assert.Equal("OK", TextOf("UIManager(Clone)/MessagePopup/Root/_BtnCenter/Text"));
            Tap("_BtnCenter");
            Assert.Equal(new[] { "0", "close" }, _Calls);

            // The last argument is a text key: the right button shows the Japanese text that the
            // language test expects for "Error4".
            Open(MessagePopup.GetParamTwo("T", "M", "Common_Ok", "Error4"));
            Assert.Equal("メンテナンス中です", TextOf("UIManager(Clone)/MessagePopup/Root/_BtnRight/Text"));
            // Decide and cancel go through the wrapper's handlers rather than Callback0 or
            // Callback1, and each is followed by close.
            Tap("ButtonDecide");
            Assert.Equal(new[] { "decide", "close" }, _Calls);

            Open(MessagePopup.GetParamTwo("T", "M", "Common_Ok", "Error4"));
            Tap("ButtonCancel");
            Assert.Equal(new[] { "cancel", "close" }, _Calls);
            Assert.Empty(Errors);
        }

        [Fact]
        public void MuteButtonTogglesTheSoundAndKeepsItInPlayerPrefs()
        {
            Launch();
            // The second Launch is the relaunch that reaches Top, where the MuteSound button
            // lives.
            Launch();
            var icon = GameObject.Find("Top/MuteSound/Image").GetComponent<Image>();
            Assert.Equal("Mute0", icon.sprite.name);

            Tap("MuteSound");
            Assert.True(SoundManager.Instance.Mute);
            Assert.Equal("Mute1", icon.sprite.name);
            Assert.True(SoundManager.Instance.GetComponent<AudioSource>().mute);

            // A relaunch reads the stored state back, so Mute stays true and PlayerPrefs holds 1
            // under "Mute".
            Launch();
            Assert.True(SoundManager.Instance.Mute);
            Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
            // Calling SoundMute again toggles the sound back on: the AudioSource unmutes and 0 is
            // written.
            SoundManager.Instance.SoundMute();
            Assert.False(SoundManager.Instance.GetComponent<AudioSource>().mute);
            Assert.Equal(0, PlayerPrefs.GetInt("Mute"));
        }

        [Fact]
        public void TextAndImageSettersFollowTheSystemLanguage()
        {
            try
            {
                // Each tuple gives a language, the expected text for key "Error4" and the expected
                // sprite name. Korean falls back to the English text but still gets its own "kr"
                // sprite.
                foreach (var (language, text, sprite) in new[] { (SystemLanguage.English, "Under maintenance", "en"),
                    (SystemLanguage.Japanese, "メンテナンス中です", "ja"), (SystemLanguage.Korean, "Under maintenance", "kr") })
                {
                    Application.systemLanguage = language;
                    Launch();
                    var label = new GameObject("Label", typeof(Text));
                    label.AddComponent<TextSetter>().Set("_VariableName", "Error4");
                    var image = new GameObject("Logo", typeof(Image));
                    // The image stays inactive until all six sprites are set, so they are in place
                    // before activation and the following Step.
                    image.SetActive(false);
                    var setter = image.AddComponent<ImageSetter>();
                    foreach (var code in new[] { "ja", "en", "cn", "tw", "fr", "kr" })
                    {
                        setter.Set("_Sprite_" + code, new Sprite { name = code });
                    }
                    image.SetActive(true);
                    Engine.Step();
                    Assert.Equal(text, label.GetComponent<Text>().text);
                    Assert.Equal(sprite, image.GetComponent<Image>().sprite.name);
                }
            }
            finally
            {
                // Japanese is restored even on failure, since other tests assert Japanese texts.
                Application.systemLanguage = SystemLanguage.Japanese;
            }
        }
    }
}
