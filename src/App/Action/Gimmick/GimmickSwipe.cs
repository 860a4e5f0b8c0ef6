/*
 * Maps each of four swipe directions to its own list of objects and calls SendEvent on each of
 * them when that swipe arrives. A direction is wired only if this object has a component that
 * implements the matching swipe interface, so any subset of directions works. Swipes are ignored
 * while this component is disabled or while Time.timeScale is zero, so a paused game fires
 * nothing. Null lists and null entries are both skipped.
 */
using UniRx;
using UnityEngine;
using LansaNo.Touch;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// ギミック: スワイプ
    /// </summary>
    [RequireComponent(typeof(Swipe))]
    public class GimmickSwipe : MonoBehaviour
    {
        /// <summary>
        /// Any of these lists may be left unassigned, because each handler checks for null before
        /// iterating.
        /// </summary>
        [SerializeField] private System.Collections.Generic.List<GameObject> _UpActions;
        [SerializeField] private System.Collections.Generic.List<GameObject> _DownActions;
        [SerializeField] private System.Collections.Generic.List<GameObject> _RightActions;
        [SerializeField] private System.Collections.Generic.List<GameObject> _LeftActions;

        private void Start()
        {
            // GetComponent returns null when no component implements the interface, and the ?.
            // then skips the whole subscription for that direction.
            var swipeUp = GetComponent<IObservableSwipeUp>();
            swipeUp?.OnSwipeUp()
                        .Where(_ => enabled == true)
                        .Where(_ => Time.timeScale > 0.0f)
                        .Subscribe(_ =>
                        {
                            _UpActions?.ForEach(x =>
                            {
                                x?.SendEvent();
                            });
                        });

            var swipeDown = GetComponent<IObservableSwipeDown>();
            swipeDown?.OnSwipeDown()
                        .Where(_ => enabled == true)
                        .Where(_ => Time.timeScale > 0.0f)
                        .Subscribe(_ =>
                        {
                            _DownActions?.ForEach(x =>
                            {
                                x?.SendEvent();
                            });
                        });

            var swipeRight = GetComponent<IObservableSwipeRight>();
            swipeRight?.OnSwipeRight()
                        .Where(_ => enabled == true)
                        .Where(_ => Time.timeScale > 0.0f)
                        .Subscribe(_ =>
                        {
                            _RightActions?.ForEach(x =>
                            {
                                x?.SendEvent();
                            });
                        });

            var swipeLeft = GetComponent<IObservableSwipeLeft>();
            swipeLeft?.OnSwipeLeft()
                        .Where(_ => enabled == true)
                        .Where(_ => Time.timeScale > 0.0f)
                        .Subscribe(_ =>
                        {
                            _LeftActions?.ForEach(x =>
                            {
                                x?.SendEvent();
                            });
                        });
        }
    }
}
