/*
 * A platform stays put until the player first touches it with a mostly vertical contact. After
 * _DelaySec it becomes a dynamic body and is driven at a constant velocity toward _Target on each
 * physics step. Unless _IsInfinite is set, it stops once its distance from the start reaches the
 * start-to-target distance, then turns static and sends events to _Completes.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickMoveVehicle : MonoBehaviour {
        [SerializeField]
        private Transform _Target;
        [SerializeField]
        private float _DelaySec;
        [SerializeField]
        private bool _IsInfinite;
        [SerializeField]
        private List<GameObject> _Starts;
        [SerializeField]
        private List<GameObject> _Completes;
        [SerializeField]
        private float _Velocity = 1f;

        private void Start() {
            var isMove = false;
            var rigid = this.GetComponent<Rigidbody2D>();
            var startPos = this.transform.position;
            var endPos = this._Target.position;
            // Direction and length are fixed here, so moving _Target afterwards does not change
            // the route.
            var length = Vector3.Distance(startPos, endPos);
            var dir    = (endPos - startPos).normalized;
            UnityAction arrival = () =>
            {
                isMove = false;
                rigid.bodyType = RigidbodyType2D.Static;
                this._Completes?.ForEach(x => x?.SendEvent());
            };
            var pos = Vector2.zero;
            // Only a player contact whose first contact normal has y below -0.5 starts the ride,
            // and Take(1) makes the trip happen once.
            this
                .OnCollisionEnter2DAsObservable()
                .Where(_ => !isMove)
                .Where(_ => this.enabled)
                .Where(x => x.gameObject.CompareTag("Player"))
                .Where(x => x.contacts[0].normal.y < -0.5f)
                .Take(1)
                .Subscribe(_ => {
                    pos = rigid.position;
                    var delay = Observable
                        .ReturnUnit()
                        .Delay(TimeSpan.FromSeconds(this._DelaySec))
                        .Subscribe(__ => {
                            this._Starts.ForEach(x => x?.SendEvent());
                            isMove = true;
                            rigid.bodyType     = RigidbodyType2D.Dynamic;
                            rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
                        });
                });
            this
                .FixedUpdateAsObservable()
                .Where(_ => isMove)
                .Where(_ => this.enabled)
                .Subscribe(_ => {
                    // Arrival is measured from the start rather than to the target. For example,
                    // start (0,0), target (3,4) and speed 2 give length 5 and velocity (1.2, 1.6),
                    // so the platform arrives after about 2.5 s.
                    if (!this._IsInfinite && Vector3.Distance(startPos, rigid.position) >= length) {
                        arrival();
                        return;
                    }
                    // 移動: 対象へのベクトル = 対象の座標 - 自分の座標
                    rigid.velocity = dir*this._Velocity;
                });
        }
    }
}
