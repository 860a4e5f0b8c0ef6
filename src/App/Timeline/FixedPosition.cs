/*
 * Pins the chosen world-space axes of this object to the position it had at Start. Each enabled
 * axis is written back every LateUpdate, after Update and animation have moved it, so only the
 * unpinned axes can change. The flags are checked every frame, so toggling them at runtime takes
 * effect at once.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Timeline
{
    public class FixedPosition : MonoBehaviour
    {
        [SerializeField] private bool _X;
        [SerializeField] private bool _Y;
        [SerializeField] private bool _Z;

        private void Start()
        {
            // Captured once, so later moves never change the pinned values.
            var pos = this.transform.position;
            this.LateUpdateAsObservable()
                .Where(_ => _X)
                .Subscribe(_ => this.transform.SetPositionX(pos.x));

            this.LateUpdateAsObservable()
                .Where(_ => _Y)
                .Subscribe(_ => this.transform.SetPositionY(pos.y));

            this.LateUpdateAsObservable()
                .Where(_ => _Z)
                .Subscribe(_ => this.transform.SetPositionZ(pos.z));
        }
    }
}
