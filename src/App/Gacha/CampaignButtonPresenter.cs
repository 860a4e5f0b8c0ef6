/*
 * Shows this button's image only while the Campaign object found by the "Campaign" tag holds a
 * value whose server payload includes a campaign. A click opens the CampaignPresenter popup
 * through UIManager.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーンボタン
    /// </summary>
    public class CampaignButtonPresenter : MonoBehaviour
    {
        // 開始
        void Start()
        {
            var image = GetComponent<Image>();
            GameObject.FindWithTag("Campaign").GetComponent<Campaign>().OnStream().Subscribe(x =>
            {
                // The stream's initial null value also hides the image.
                image.enabled = x != null && x.Campaign != null && x.Campaign.campaign != null;
            }).AddTo(this);
            // ThrottleFirst drops clicks that come within 0.1 s of an accepted one, so a double
            // tap opens the popup once.
            GetComponent<Button>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                Manager.UIManager.Instance.Show(nameof(CampaignPresenter));
            });
        }
    }
}
