/*
 * Wires three ad buttons on a panel that has no background. The banner and rectangle buttons each
 * toggle their ad between shown and hidden. The popup button opens the SamplePopupAd panel, shows
 * the popup ad and registers a close callback that hides the ad.
 */
using UnityEngine.UI;

namespace LansaNo.App.Sample
{
    using System;
    using App.Manager;
    using Core.UI;
    using UniRx;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class SampleFill1 : UIBase
    {
        public override bool IsEnableBg => false;

        [SerializeField] private Button _BtnAdBanner;
        [SerializeField] private Button _BtnAdRectangle;
        [SerializeField] private Button _BtnAdPopup;

        void Start()
        {
            // Each toggle flag is a local captured by its click handler, so the state lasts for
            // this object's lifetime and is not shared with anything else.
            bool isShowAdBanner = false;
            // The null-conditional call skips wiring when the button is unassigned, and
            // ThrottleFirst drops any click within 0.1 seconds of an accepted one.
            _BtnAdBanner?.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                           {
                               // The flag starts false, so the first click shows the banner ad
                               // and the next one hides it.
                               isShowAdBanner = !isShowAdBanner;
                               if (isShowAdBanner)
                               {
                                   Ad.AdBanner.Show();
                               }
                               else
                               {
                                   Ad.AdBanner.Hide();
                               }
                           });
            // The rectangle ad follows the same toggle pattern as the banner, with its own
            // separate flag.
            bool isShowAdRectangle = false;
            _BtnAdRectangle?.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                           {
                               isShowAdRectangle = !isShowAdRectangle;
                               if (isShowAdRectangle)
                               {
                                   Ad.AdRectangle.Show();
                               }
                               else
                               {
                                   Ad.AdRectangle.Hide();
                               }
                           });
            _BtnAdPopup?.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                           {
                               // The panel is looked up by its type name, and the callback given
                               // to SetClose hides the popup ad when the panel closes.
                               UIManager.Instance.Show(typeof(SamplePopupAd).Name)
                                   .SetClose(() => Ad.AdRectanglePopup.Hide());
                               Ad.AdRectanglePopup.Show();
                           });
        }
    }
}
