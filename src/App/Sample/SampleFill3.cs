/*
 * Panel with no background that slides vertically: it enters from one canvas height up and leaves
 * the same way, over 0.2 seconds.
 */
namespace LansaNo.App.Sample
{
    using Core;
    using Core.UI;
    using UnityEngine;
    using UnityEngine.Events;

    public class SampleFill3 : UIBase
    {
        public override bool IsEnableBg => false;
        protected override float AnimSec => 0.2f;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        protected override void OpenAnim(UnityAction cb)
        {
            // The panel starts at y = canvas height and moves to y = 0; cb is not called.
            var rect = _UI.GetRectTransform();
            rect.SetAnchoredPositionY(_CanvasSize.y);
            LeanTween.moveY(rect, 0, this.AnimSec);
        }

        protected override void CloseAnim(UnityAction cb)
        {
            // cb runs only after the panel has moved back out to y = canvas height.
            LeanTween.moveY(_UI.GetRectTransform(), _CanvasSize.y, this.AnimSec)
                .setOnComplete(() => cb());
        }
    }
}
