/*
 * Shows a single login bonus reward each time the popup opens. The item's code picks the sprite,
 * and a voice image code also shows the decide button, which leads to the Collection scene. Once
 * about two seconds have passed after opening, a tap closes the popup. If the campaign exchange
 * count is set and the platinum tickets cover it, the tap instead marks the campaign as not
 * accepted and opens GetGamePresenter. campaignExchangeNum is shared between the campaign stream,
 * which writes it, and the tap handler, which reads it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Utility;
using LansaNo.App.Manager;
using LansaNo.App.Gacha;
using LansaNo.App.Network;
using LansaNo.App.Scene;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;

namespace LansaNo.App.Presenter
{
	public class LoginBonusGetPresenter : UIBase
	{
		[SerializeField]
		private Image _ImageGoods;

		[SerializeField]
		private Text _TextName;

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
		private void Start()
		{
			// Holds the tap subscription from the latest open so a reopen can dispose it before
			// making a new one.
			IDisposable tapWait = null;

            int campaignExchangeNum = 0;
			OnOpen().Subscribe(_ => {
				var item = _PopupParam.GetParam<Api.LoginBonusItem>();
				_TextName.text = item.name;

                var button = _UI.FindObject("ButtonDecide");
				button.SetActive(false);

				// The checks test for substrings in order, and the first one that matches wins, so
				// a code that holds more than one of these markers gets the earlier sprite. A code
				// that matches none keeps the previous sprite.
				if (item.code.IndexOf(Gacha.Define.CodeVoiceimage) >= 0) {
					_ImageGoods.sprite = _SpriteVoiceImage;
                    _ImageGoods.transform.SetLocalPositionY(-14.3f);

                    button.SetActive(true);
				} else if (item.code.IndexOf(Gacha.Define.CodeMedal) >= 0) {
					_ImageGoods.sprite = _SpriteMedal;
				} else if (item.code.IndexOf(Gacha.Define.CodeTicketNormal) >= 0) {
					_ImageGoods.sprite = _SpriteTicketNormal;
				} else if (item.code.IndexOf(Gacha.Define.CodeTicketGold) >= 0) {
					_ImageGoods.sprite = _SpriteTicketGold;
				} else if (item.code.IndexOf(Gacha.Define.CodeTicketExchange) >= 0) {
					_ImageGoods.sprite = _SpriteTicketGame;
				}

                tapWait?.Dispose();
                // Delay shifts each Update tick by 2 seconds, and the mouse check runs when the
                // delayed tick arrives, so taps are only counted from about 2 seconds after
                // opening. Take(1) acts on the first one.
                tapWait = this.UpdateAsObservable()
                    .Delay(TimeSpan.FromSeconds(2f))
                    .Where(__ => Input.GetMouseButtonUp(0))
                    .Take(1).Subscribe(__ => {
                        // For example, with an exchange count of 3, a user with 5 tickets goes on
                        // to GetGamePresenter, while a user with 2 tickets, or any user while the
                        // count is still 0, only gets Close.
                        if (campaignExchangeNum > 0 && SaveManager.Instance.Gacha.TicketPlatinum >= campaignExchangeNum) {
                            // 申請できるのであれば次へ
                            SaveManager.Instance.Campaign.IsNotAccepted = true;
                            SaveManager.Instance.Save();

                            var param = new PopupParam();
                            param.SetClose(Close);
		    			    // This popup's Close is passed as the new popup's close action, so
		    			    // this popup stays open beneath it.
		    			    UIManager.Instance.Show(nameof(GetGamePresenter), param);
                        } else {
                            Close();
                        }
                    }).AddTo(this);

                // コレクションに遷移
                // Only this open's item goes: the wait ends when the popup closes.
                OnDecideObservable().Take(1).TakeUntil(OnClose()).Subscribe(__ => {
                    // If Collection is already the active scene, the item is opened there in
                    // place; otherwise the scene change carries the code in DefaultOpenData.
                    if (Singleton<SceneManager>.Instance.ActiveName.Equals(nameof(Collection))) {
						GameObject.FindWithTag("Collection").GetComponent<Scene.Collection>().SetDefaultOpen(item.code);
					} else {
						Singleton<SceneManager>.Instance.Change(nameof(Collection), true, new Scene.Collection.DefaultOpenData() { 
							Code = item.code
						});
					}
                });

                // キャンペーん状取得
                GameObject.FindWithTag("Campaign").GetComponent<Campaign>().OnStream()
                    .Where( x => x != null && x.Campaign != null)
                    .Subscribe( x => {
                        campaignExchangeNum = x.Campaign.exchange_console.count;
                    }).AddTo(this);
			});
		}
	}
}
