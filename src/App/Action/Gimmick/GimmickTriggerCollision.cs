/*
 * When a collider tagged _Tag enters, calls SendEvent on each object in _TargetObject. If
 * _IsHideCollider is set, it also disables every Collider2D on this object and its children.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// ギミック: トリガー衝突
    /// </summary>
    public class GimmickTriggerCollision : MonoBehaviour
    {
        [SerializeField, HideInInspector] private string _Tag = "Player";
        [SerializeField] private System.Collections.Generic.List<GameObject> _TargetObject;
        /// <summary>
        /// When false, every later entry sends the events again.
        /// </summary>
        [SerializeField] private bool _IsHideCollider = false;

        private void Start()
        {
            // "Tag" に設定した値と Collider2d のタグが一致したら、
            // 指定の "_TargetObject" をイベントコールする
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(x =>
                {
                    _TargetObject?.ForEach(y =>
                    {
                        y.SendEvent();
                    });
                    if (_IsHideCollider == true)
                    {
                        GetComponentsInChildren<Collider2D>().ToList().ForEach(y => y.enabled = false);
                    }
                });
        }
    }
}
