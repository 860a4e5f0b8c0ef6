/*
 * Popup that shows one of two panels, chosen by the latest value of the shared Campaign stream. If
 * that value holds a campaign, it shows the campaign panel with the server message; otherwise it
 * shows the no-campaign panel. Start also loads the prize sprite through Addressables and wires
 * every close button to UIBase.Close.
 */
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using LansaNo.Core.UI;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーン
    /// </summary>
    public class CampaignPresenter : UIBase
    {
        [SerializeField]
        GameObject _Within;

        [SerializeField]
        GameObject _Outside;

        [SerializeField]
        List<Button> _BtnClose;

        [SerializeField]
        Text _TextMessage;

        [SerializeField]
        Image _ImageGoods;

        // 開始
        void Start()
        {
            // Skips the initial null; a value with no server payload shows the no-campaign panel.
            GameObject.FindWithTag("Campaign").GetComponent<Campaign>().OnStream().Where(x => x != null).Subscribe(x =>
            {
                // Both panels are hidden first, so a later value cannot leave both of them
                // visible.
                _Within.SetActive(false);
                _Outside.SetActive(false);
                if (x.Campaign?.campaign != null)
                {
                    // ある
                    _Within.SetActive(true);
                    _TextMessage.text = x.Campaign.campaign.message;
                }
                else
                {
                    // ない
                    _Outside.SetActive(true);
                }
            }).AddTo(this);
            // 景品画像
            Addressables.LoadAsset<Sprite>("game_challenge_gamemachine").Completed += op =>
            {
                // The sprite is set whenever the load completes, which can be after the popup is
                // already showing; SetNativeSize then sizes the image to that sprite.
                _ImageGoods.sprite = op.Result;
                _ImageGoods.SetNativeSize();
            };
            // 閉じるボタンを押した場合
            _BtnClose.ForEach(x =>
            {
                // Every button in the list closes this same popup.
                x.OnClickAsObservable().Subscribe(_ => { Close();});
            });
        }
    }
}
