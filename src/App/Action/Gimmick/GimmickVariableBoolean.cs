/*
 * Holds a bool as a UniRx ReactiveProperty behind IVariable<bool>. The property is created lazily
 * on first access, so Set, Get and OnStream work even before Start. Start then resets the value to
 * _Default, which overwrites any value set earlier.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    // 変数: bool
    public class GimmickVariableBoolean : MonoBehaviour, IVariable<bool>
    {
        [SerializeField] bool _Default;

        private ReactiveProperty<bool> Stream => _Stream = (_Stream ?? new ReactiveProperty<bool>(_Default));
        private ReactiveProperty<bool> _Stream;

        private void Start()
        {
            Stream.Value = _Default;
        }
        void IVariable<bool>.Set(bool v)
        {
            Stream.Value = v;
        }

        bool IVariable<bool>.Get()
        {
            return Stream.Value;
        }

        IObservable<bool> IVariable<bool>.OnStream()
        {
            return Stream;
        }
    }
}
