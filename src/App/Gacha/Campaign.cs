using System;
using UniRx;
using UnityEngine;
using LansaNo.App.Network;
using LansaNo.Core;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーンデータ
    /// </summary>
    public class Campaign : MonoBehaviour
    {
        /// <summary>
        /// Created lazily by whichever of SetData or OnStream runs first, so subscribers may attach
        /// before data arrives and first see null.
        /// </summary>
        ReactiveProperty<CampaignData> _Stream;
        
        public void SetData(LansaNo.App.Network.Api.CampaignData data)
        {
            if (_Stream == null)
            {
                _Stream = new ReactiveProperty<CampaignData>();
            }
            var dt = Singleton<TimeManager>.Instance.NowDateTime;
            // The week ends on Sunday: a Wednesday (3) adds 4, and a Sunday (DayOfWeek 0) adds
            // nothing, being the last day of its week.
            dt = dt.AddDays((7 - (int) dt.DayOfWeek) % 7);   // 次の日曜日を加算
            // Keeps the date but moves the time to 23:59:59 so the deadline covers the whole
            // Sunday.
            dt = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
            _Stream.Value = new CampaignData()
            {
                Campaign = data,
                LimitDate = dt
            };
        }

        public IObservable<CampaignData> OnStream()
        {
            if (_Stream == null)
            {
                _Stream = new ReactiveProperty<CampaignData>();
            }
            return _Stream;
        }
    }
}
