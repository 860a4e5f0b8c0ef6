/*
 * Each frame, turns the listed colliders on only while the body is almost still. The check uses
 * squared speed, so 0.1 means a speed below about 0.316.
 */
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickGoalStop : MonoBehaviour
    {
        [SerializeField] private List<Collider2D> _Colls;
        [SerializeField] private float _ThresholdStop = 0.1f;

        private void Start()
        {
            var rigid = GetComponent<Rigidbody2D>();
            this.UpdateAsObservable().Subscribe(_ =>
            {
                _Colls.ForEach(x => x.enabled = rigid.velocity.sqrMagnitude < _ThresholdStop);
            });
        }
    }
}
