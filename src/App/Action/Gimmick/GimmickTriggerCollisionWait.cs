/*
 * Sends the same events as a plain collision trigger, but only after a collider tagged _Tag has
 * stayed inside for _Wait seconds. Entering starts a countdown held in a nullable local, and
 * leaving sets it back to null. A per-frame update subtracts Time.deltaTime while the countdown is
 * set. When it reaches zero the events go out once and the countdown stops, and a later entry
 * starts it again unless the colliders were disabled.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// ギミック: トリガー衝突 + ウエイト
    /// </summary>
    public class GimmickTriggerCollisionWait : MonoBehaviour
    {
        [SerializeField, HideInInspector] private string _Tag = "Player";
        [SerializeField] private System.Collections.Generic.List<GameObject> _TargetObject;
        [SerializeField] private bool _IsHideCollider = false;
        [SerializeField] private float _Wait;

        private void Start()
        {
            float? timer = null;

            // "Tag" に設定した値と Collider2d のタグが一致したら、
            // ウエイトのタイマーを開始する
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(x =>
                {
                    // Re-entering restarts the full wait rather than resuming it.
                    timer = _Wait;
                });

            // "Tag" に設定した値と Collider2d のタグが一致して離れたら、
            // タイマーを止める
            this.OnTriggerExit2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(x =>
                {
                    timer = null;
                });

            this.UpdateAsObservable()
                .Where(x => timer != null)
                .Subscribe(_ =>
                {
                    timer -= Time.deltaTime;
                    // Example: with _Wait 1.0 at 60 frames per second, the events go out on about
                    // the 60th frame after entry.
                    if (timer <= 0.0f)
                    {
                        timer = null;
                        _TargetObject?.ForEach(y =>
                        {
                            y.SendEvent();
                        });
                        if (_IsHideCollider == true)
                        {
                            GetComponentsInChildren<Collider2D>().ToList().ForEach(y => y.enabled = false);
                        }
                    }
                });
        }
    }
}
