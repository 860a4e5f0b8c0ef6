namespace LansaNo.App.Gacha
{
    using System;
    using LansaNo.App.Manager;
    using LansaNo.App.Network;
    using LansaNo.Core.UI;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using static LansaNo.App.Network.Api;

    /// <summary>
    /// Shows what a draw gave, opened with the capsule as its param: its name and picture (the
    /// medal's for a medal, none when its asset is missing). A goods prize offers the goods form in
    /// the web view; once the form is sent and hidden the prize is no longer unclaimed and the
    /// popup closes. Its callers go on when it closes.
    /// </summary>
    public class GachaResultPopup : UIBase
    {
        [SerializeField]
        private Text _TextName;

        [SerializeField]
        private Image _ImageItem;

        [SerializeField]
        private Button _BtnGoods;

        private void Start()
        {
            CapsuleItem capsule = null;
            OnOpen().Subscribe(_ =>
            {
                capsule = _PopupParam.GetParam<CapsuleItem>();
                var gacha = GameObject.FindWithTag("Gacha")?.GetComponent<GachaPresenter>();
                _TextName.text = capsule?.name ?? "";
                _ImageItem.sprite = capsule == null ? null : gacha != null ? gacha.GetGoodsSprite(capsule) : capsule.Item?.Sprite;
                _BtnGoods.gameObject.SetActive(capsule != null && capsule.IsGoods);
            });

            _BtnGoods.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                var claimed = capsule;
                var isSuccess = false;
                Webview.ShowGoodsForm(claimed.id, () => isSuccess = true, () =>
                {
                    if (isSuccess)
                    {
                        SaveManager.Instance.Gacha.NotAccepted.RemoveAll(x => x.Id == claimed.id);
                        SaveManager.Instance.Save();
                        Close();
                    }
                });
                PlaySeDecide();
            });

            OnClose().Subscribe(_ => PlaySeDecide());
        }
    }
}
