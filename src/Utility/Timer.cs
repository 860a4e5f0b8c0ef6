namespace LansaNo.Utility
{
    using System;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// Runs a callback after some seconds of game time, unless its owner is destroyed first.
    /// </summary>
    public static class Timer
    {
        public static IDisposable Set(GameObject owner, float sec, Action callback)
        {
            return Observable.Timer(TimeSpan.FromSeconds(sec)).Subscribe(_ => callback()).AddTo(owner);
        }
    }
}
