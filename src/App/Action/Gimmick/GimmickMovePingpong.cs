/*
 * Moves the object back and forth between the start and end positions captured at Start, taking
 * _Sec seconds per leg. _Time shifts the starting clock, and _IsReverse runs the clock backward.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickMovePingpong : MonoBehaviour {
        [SerializeField]
        private float _Sec = 1;
        [SerializeField, Range(0.0f, 1.0f)]
        private float _Time;
        [SerializeField]
        private bool _IsReverse;
        [SerializeField]
        private Transform _StartPos;
        [SerializeField]
        private Transform _EndPos;

        private void Start() {
            var time = this._Time;
            var start = this._StartPos.position;
            var end = this._EndPos.position;
            this
                .UpdateAsObservable()
                .Where(_ => this.enabled)
                .Subscribe(_ => {
                    time += Time.deltaTime*(this._IsReverse ? -1 : 1);
                    // PingPong folds the clock into the range 0 to _Sec and back. With _Sec 2 and
                    // time 3 the fold gives 1, so depTime is 0.5 and the object sits halfway along
                    // its return leg.
                    var depTime = Mathf.PingPong(time, this._Sec)/this._Sec;
                    this.transform.position = Vector2.Lerp(start, end, depTime);
                });
        }
    }
}
