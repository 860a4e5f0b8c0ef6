/*
 * Whenever the Campaign stream emits a non-null value, fills the month and day placeholders of the
 * "Campaign1" text entry with the campaign deadline and shows the result in this Text.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core;
using LansaNo.Utility;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーン期限
    /// </summary>
    public class CampaignDateLimitPresenter : MonoBehaviour
    {
        // 開始
        void Start()
        {
            var text = GetComponent<Text>();
            var format = TextData.Get("Campaign1");
            GameObject.FindWithTag("Campaign").GetComponent<Campaign>().OnStream().Where(x => x != null).Subscribe(x =>
            {
                // Each value starts again from the template, so the placeholders are still there
                // for later values. For example, a template "{m}/{d}" with a deadline of 9 March
                // becomes "3/9".
                text.text = format;
                text.text = text.text.Replace("{m}", $"{x.LimitDate.Month}");
                text.text = text.text.Replace("{d}", $"{x.LimitDate.Day}");
            }).AddTo(this);
        }
    }
}
