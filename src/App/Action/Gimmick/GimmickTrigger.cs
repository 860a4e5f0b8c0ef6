/*
 * Calls SetActiveChild(false) on this object at Start. On the first entry of a collider tagged
 * _Tag, it disables every Collider2D on this object and calls SetActiveChild(true).
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// ギミック: トリガー
    /// </summary>
    public class GimmickTrigger : MonoBehaviour
    {
        [SerializeField, HideInInspector] private string _Tag = "Player";

        private void Start()
        {
            gameObject.SetActiveChild(false);

            // "Tag" に設定した値と Collider2d のタグが一致したら、
            // Trigger2D を解除して、子オブジェクトをアクティブにする
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(_ =>
                {
                    // Disabling these colliders makes the entry fire once. Only colliders on this
                    // object itself are disabled, not those on its children.
                    foreach (var coll in GetComponents<Collider2D>())
                    {
                        coll.enabled = false;
                    }
                    gameObject.SetActiveChild(true);
                });
        }
    }
}
