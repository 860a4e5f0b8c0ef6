namespace LansaNo.App.Scene
{
    using System;
    using LansaNo.Ad;
    using LansaNo.App.Manager;
    using LansaNo.App.Network;
    using LansaNo.Data;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// The bonus ticket scene: it connects to the server as every network scene does, then tells
    /// its parts that it is prepared. A rewarded video starts a fever of DataBonus.FerverSec;
    /// BonusTicks keeps the fever's end, so a fever still running when the scene is entered again
    /// goes on until then.
    /// </summary>
    public class Bonus : NetworkBase
    {
        [SerializeField]
        private DataBonus _DataBonus = null;

        private readonly ReactiveProperty<bool> _StreamPrepared = new ReactiveProperty<bool>(false);
        private readonly ReactiveProperty<bool> _StreamFever = new ReactiveProperty<bool>(false);
        private readonly TimerUnit _FeverEnd = new TimerUnit();

        /// <summary>Sends once the network start is done (at once to a later subscriber).</summary>
        public IObservable<Unit> OnStreamPrepared()
        {
            return _StreamPrepared.Where(x => x).AsUnitObservable();
        }

        /// <summary>Whether a fever is on: the current state, then each change.</summary>
        public IObservable<bool> OnStreamFever()
        {
            return _StreamFever;
        }

        protected override void PreparedScene()
        {
            _FeverEnd.Load(SaveManager.Instance.Bonus.BonusTicks);
            _StreamFever.Value = TimeManager.Instance.NowTime < _FeverEnd;
            _StreamPrepared.Value = true;
        }

        /// <summary>The fever button: a rewarded video watched to its end starts a fever.</summary>
        public void ShowFeverVideo()
        {
            AdVideo.Show(() =>
            {
                _FeverEnd.Timer = TimeManager.Instance.NowTime + _DataBonus.FerverSec;
                SaveManager.Instance.Bonus.BonusTicks = _FeverEnd.Save();
                SaveManager.Instance.Save();
                _StreamFever.Value = true;
            }, true);
        }

        void Update()
        {
            if (_StreamFever.Value && _FeverEnd < TimeManager.Instance.NowTime)
            {
                _StreamFever.Value = false;
            }
        }
    }
}
