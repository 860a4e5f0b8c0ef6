/*
 * Holds an int as a UniRx ReactiveProperty behind IVariable<int>. The property is created lazily
 * on first access, so calls made before Start still work. Start then resets the value to _Default,
 * which overwrites any earlier Set.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    // 変数: int
    public class GimmickVariableInteger : MonoBehaviour, IVariable<int>
    {
        [SerializeField] int _Default;

        private ReactiveProperty<int> Stream => _Stream = (_Stream ?? new ReactiveProperty<int>(_Default));
        private ReactiveProperty<int> _Stream;

        private void Start()
        {
            Stream.Value = _Default;
        }
        void IVariable<int>.Set(int v)
        {
            Stream.Value = v;
        }

        int IVariable<int>.Get()
        {
            return Stream.Value;
        }

        IObservable<int> IVariable<int>.OnStream()
        {
            return Stream;
        }
    }
}
