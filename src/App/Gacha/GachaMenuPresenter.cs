/*
 * Lets the player pick a 1- or 10-draw and passes the choice on as an int stream. Each click,
 * throttled to one per 0.1 s, is ignored while the menu is hidden. A player who has not yet
 * visited the gacha gets 0, which means the tutorial, and the menu closes. Too few gold tickets
 * shows the ticket error and keeps the menu open. Otherwise the draw count is emitted and the menu
 * closes.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using LansaNo.Core.UI;
using LansaNo.Utility;
using UnityEngine.SceneManagement;

namespace LansaNo.App.Gacha

{
    public class GachaMenuPresenter : UIBase, IObservableEx<int>
    {
        [SerializeField]
        private Button _BtnGacha1;
        [SerializeField]
        private Button _BtnGacha10;
        private Subject<int> _Stream;

        private void Start()
        {
            UnityEngine.Events.UnityAction<int> startGacha = (int times) =>
            {
                if (!IsShow)
                {
                    return;
                }
                SoundManager.Instance.PlaySe(SoundManager.Se.Decide);
                // The tutorial check comes before the ticket check, so a first visit never costs
                // or needs tickets.
                if (!SaveManager.Instance.Gacha.IsGachaVisited)
                {
                    _Stream?.OnNext(0);
                    Close();
                    return;
                }
                if (SaveManager.Instance.Gacha.TicketGold < times)
                {
                    UIManager.Instance.Show(nameof(TicketErrorPresenter), null);
                    return;
                }
                _Stream?.OnNext(times);
                Close();
            };

            _BtnGacha1.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => startGacha(1));
            _BtnGacha10.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => startGacha(10));
            this.OnOpen().Subscribe(_ => this.PlaySeDecide());
            this.OnClose().Subscribe(_ => this.PlaySeDecide());
        }

        IObservable<int> IObservableEx<int>.OnStream()
        {
            // The subject is created on the first call, and _Stream?.OnNext above drops choices
            // made before any caller asked for the stream.
            return _Stream ?? (_Stream = new Subject<int>());
        }
    }
}
