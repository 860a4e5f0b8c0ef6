/*
 * After one frame, records the offset from _Parent and from then on moves this object whenever
 * _Parent's position changes, keeping that offset. For example, parent (5,0) and self (3,0) give
 * offset (2,0), so a parent at (6,1) puts this object at (4,1).
 */
using UniRx;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickParent : MonoBehaviour {
        [SerializeField]
        private Transform _Parent;

        private void Start() {
            Observable
                .ReturnUnit()
                .DelayFrame(1)
                .Subscribe(_ => {
                    var offset = this._Parent.position - this.transform.position;
                    this._Parent
                        .ObserveEveryValueChanged(x => x.position)
                        .Where(__ => this.enabled)
                        .Subscribe(x => this.transform.position = x - offset)
                        .AddTo(this);
                });
        }
    }
}
