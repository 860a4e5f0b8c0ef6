/*
 * Runs the console exchange popup. On open it shows the platinum ticket count against the exchange
 * count taken from the campaign stream. The positive button opens the console form directly, while
 * the negative button first opens GetGameConfirmPresenter and opens the same form only if that
 * popup is decided. Both paths feed one subject, so the form is always opened the same way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.App.Scene;
using LansaNo.App.Manager;
using LansaNo.App.Gacha;
using LansaNo.App.Network;
using LansaNo.Utility;
using UniRx;
using UnityEngine.Events;

namespace LansaNo.App.Presenter
{
	public class GetGamePresenter : UIBase
	{
		[SerializeField]
		private Button _BtnPositive;

		[SerializeField]
		private Button _BtnNegative;

		[SerializeField]
		private Text _TextNum;
		
		private void Start()
		{
			// Stays 0 until the campaign stream emits, so an open before that shows "n/0".
			int campaignExchangeNum = 0;

			OnOpen().Subscribe(_ => {
				_TextNum.text = string.Format("{0}/{1}", SaveManager.Instance.Gacha.TicketPlatinum, campaignExchangeNum);
			});

            var subject_form = new Subject<Unit>();
            // is_success is reset on each form request, so the second callback closes this popup
            // only if the first callback ran for this same request.
            subject_form.Subscribe(_ =>
            {
                bool is_success = false;
                Webview.ShowGameConsoleForm(
                    () => {
                        // onSuccess
                        is_success = true;
                    },
                    () => {
                        if (is_success) {
                            // コンソール申請済み
                            
                            // 未承諾画面表示
                            if (SaveManager.Instance.Campaign.IsNotAccepted) {
                                // Clears the flag that LoginBonusGetPresenter sets before sending
                                // the user here, and saves at once so the cleared state persists.
                                SaveManager.Instance.Campaign.IsNotAccepted = false;
                                SaveManager.Instance.Save();
                            }
                            
                            Close();
                        }
                    }
                );
            });

			// ThrottleFirst drops any further click within 0.1 seconds, so a double tap opens the
			// form only once.
			_BtnPositive.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
			{
                subject_form.OnNext(Unit.Default);
				PlaySeDecide();
			});

            _BtnNegative.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
			{
				var param = new PopupParam();
                param.SetDecide(() => subject_form.OnNext(Unit.Default));
                param.SetCancel(Close);
				UIManager.Instance.Show(nameof(GetGameConfirmPresenter), param);

				PlaySeDecide();
			});

            
            // The subscription is tied to this object's lifetime, and each emission updates the
            // count read by the open handler.
            GameObject.FindWithTag("Campaign").GetComponent<Campaign>().OnStream()
                .Where( x => x != null && x.Campaign != null)
                .Subscribe( x => {
                    campaignExchangeNum = x.Campaign.exchange_console.count;
                }).AddTo(this);
		}
	}
}
