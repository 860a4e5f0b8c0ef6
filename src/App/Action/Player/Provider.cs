/*
 * Holds a jump flag as a UniRx ReactiveProperty that starts true. Subscribers get the current
 * value at once, then each change. Setting the same value again doesn't notify.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.App.Action.Player
{
    public class Provider : MonoBehaviour
    {
        public void SetJump(bool x) => _StreamJump.Value = x;
        public IObservable<bool> OnStreamJump => _StreamJump;

        private ReactiveProperty<bool> _StreamJump = new ReactiveProperty<bool>(true);
    }
}
