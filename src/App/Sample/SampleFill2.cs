/*
 * Demo panel that slides in from the right and out to the right over 0.1 seconds. It wires an
 * alert button and a review button through Plugins. Each time it opens, it writes the screen
 * density and the native screen size into two text fields. The alert's result comes back into
 * CallbackAlert.
 */
namespace LansaNo.App.Sample
{
    using System;
    using Core;
    using Core.UI;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using Utility;

    public class SampleFill2 : UIBase
    {
        public override bool IsEnableBg => false;

        /// <summary>
        /// Both OpenAnim and CloseAnim use this duration.
        /// </summary>
        protected override float AnimSec => 0.1f;

        void Start()
        {
            // Each button is optional; when the object is not found, its click handler is not
            // wired.
            var bAlert = _UI.FindEx("ButtonAlert");
            if (bAlert != null)
            {
                var button = bAlert.GetButton();
                button?.OnClickAsObservable()
                    .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                    .Subscribe(_ =>
                               {
                                   // The last two arguments are this game object's name and the
                                   // name of the CallbackAlert method below.
                                   Plugins.ShowAlert("test", "あああああああああ", "cancel", "decide", this.gameObject.name, "CallbackAlert");
                               });
            }
            var bReview = _UI.FindEx("ButtonReview");
            if (bReview != null)
            {
                var button = bReview.GetButton();
                button?.OnClickAsObservable()
                    .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                    .Subscribe(_ =>
                               {
                                   Plugins.ShowReviewPage("YOUR_APP_STORE_ID");
                               });
            }
            // The text is filled on every open, not only once, so it shows the current values each
            // time.
            this.OnOpen()
                .Subscribe(_ =>
                           {
                               _UI.FindEx("TextDpi").GetText().text = $"dpi:{Plugins.GetDensity()}";
                               _UI.FindEx("TextScreen").GetText().text =
                                   $"native\nw:{ScreenUtility.GetNativeWidth()}\nh:{ScreenUtility.GetNativeHeight()}";
                           });
        }

        // Update is called once per frame
        void Update()
        {
        }

        protected override void OpenAnim(UnityAction cb)
        {
            // The panel starts one canvas width to the right and slides to x = 0; cb is not called
            // here.
            var rect = _UI.GetRectTransform();
            rect.SetAnchoredPositionX(_CanvasSize.x);
            LeanTween.moveX(rect, 0, this.AnimSec);
        }

        protected override void CloseAnim(UnityAction cb)
        {
            // The panel slides back out to the right, and cb runs only once the move completes.
            LeanTween.moveX(_UI.GetRectTransform(), _CanvasSize.x, this.AnimSec)
                .setOnComplete(() => cb());
        }

        void CallbackAlert(string index)
        {
            // "0" logs decide and "1" logs cancel; any other string is ignored.
            switch (index)
            {
                case "0":
                    Debug.Log("CallbackAlert decide");
                    break;
                case "1":
                    Debug.Log("CallbackAlert cancel");
                    break;
            }
        }
    }
}
