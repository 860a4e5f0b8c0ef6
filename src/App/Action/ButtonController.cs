/*
 * Keeps the Button on this object in step with the Stage found by the "Stage" tag. Each frame it
 * turns interactable off while the stage reports IsDisableControl, and back on once that clears.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

using LansaNo.App.Manager;
using LansaNo.App.Scene;

namespace LansaNo.App.Action {
    public class ButtonController : MonoBehaviour {
        private void Start () {
            var btn = GetComponent<Button> ();
            var stage = GameObject.FindWithTag ("Stage").GetComponent<Stage> ();

            this.UpdateAsObservable ()
                .Where (_ => btn.interactable)
                .Where (_ => stage.IsDisableControl)
                .Subscribe (_ => btn.interactable = false);
            this.UpdateAsObservable ()
                .Where (_ => !btn.interactable)
                .Where (_ => stage.IsDisableControl == false)
                .Subscribe (_ => btn.interactable = true);
        }
    }
}
