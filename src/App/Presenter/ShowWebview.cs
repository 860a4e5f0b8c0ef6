/*
 * Opens one of four web pages through Network.Webview when its Button is clicked, picking the page
 * from the _Type chosen in the inspector. It then plays the decide sound effect. Clicks are
 * throttled to one per 0.1 s.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

using LansaNo.App.Manager;

namespace LansaNo.App.Presenter {
    public class ShowWebview : MonoBehaviour {
        private enum Type {
            GoodsList,  // 特定商取引法に基づく表記
            Inquiry,    // お問い合わせ窓口
            Nbosctl,    // プライバシーポリシー
            Tos,        // 利用約款
        }

        [SerializeField] private Type _Type;

        private void Start () {
            GetComponent<Button> ().OnClickAsObservable ()
                .ThrottleFirst (TimeSpan.FromSeconds (0.1f))
                .Subscribe (_ => {
                    // A _Type outside the four cases opens nothing, but the sound still plays.
                    switch (_Type) {
                        case Type.GoodsList:
                            Network.Webview.ShowGoodsList ();
                            break;
                        case Type.Inquiry:
                            Network.Webview.ShowInquiry ();
                            break;
                        case Type.Nbosctl:
                            Network.Webview.ShowNbosctl ();
                            break;
                        case Type.Tos:
                            Network.Webview.ShowToS ();
                            break;
                    }

                    SoundManager.Instance.PlaySe (SoundManager.Se.Decide);
                });
        }
    }
}
