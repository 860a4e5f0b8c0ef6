/*
 * Hides the child buttons and, each time the game controller's status stream reports Play, slides
 * them in from the right one after another. Each button overshoots to x = -30 and then settles at
 * 0.
 */
namespace LansaNo.App.Sample
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Action;
    using Core;
    using Manager;
    using UniRx;
    using Utility;

    public class SampleBtnAnim : ActionBase
    {
        void Start()
        {
            // The buttons are gathered while they are still active, because
            // GetComponentsInChildren without includeInactive skips inactive objects; collecting
            // them after hiding would return none.
            var btns = GetComponentsInChildren<Button>();
            btns.ToList().ForEach(button => { button.gameObject.SetActive(false); });

            // Every Play status replays the entrance, and AddTo ends the subscription along with
            // this object.
            Singleton<GameController>.Instance.StreamStatus
                .Where(s => s == GameStatus.Play)
                .Subscribe(s =>
                           {
                               // The slide-in is handed to DelayAction with 0.3 seconds.
                               DelayAction(0.3f, () =>
                                                 {
                                                     // This panel's own rect width is used as the
                                                     // starting x, so each button begins one panel-width
                                                     // to the right of its resting place.
                                                     float width = gameObject.GetRectTransform().rect.width;
                                                     float sec = 0f;
                                                     btns.ToList().ForEach(button =>
                                                                           {
                                                                               button.gameObject.SetActive(true);
                                                                               var rect = button.gameObject.GetRectTransform();
                                                                               rect.SetAnchoredPositionX(width);
                                                                               // The button moves 30 units past its resting place
                                                                               // in 0.3 seconds and then returns to 0 in 0.1
                                                                               // seconds.
                                                                               LeanTween.moveX(rect, -30f, 0.3f)
                                                                                   .setDelay(sec)
                                                                                   .setOnComplete(() => LeanTween.moveX(rect, 0f, 0.1f));
                                                                               // The delay grows by 0.1 per button, so the first
                                                                               // three buttons start at 0, 0.1 and 0.2 seconds.
                                                                               sec += 0.1f;
                                                                           });
                                                 });
                           })
                .AddTo(this);
        }
    }
}
