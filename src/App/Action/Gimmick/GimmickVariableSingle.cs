/*
 * Holds a float as a UniRx ReactiveProperty behind IVariable<float>. The property is created
 * lazily on first access, so calls made before Start still work. Start then writes _Default back,
 * which overwrites any value set earlier.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    // 変数: float
    public class GimmickVariableSingle : MonoBehaviour, IVariable<float>
    {
        [SerializeField] float _Default;

        private ReactiveProperty<float> Stream => _Stream = (_Stream ?? new ReactiveProperty<float>(_Default));
        private ReactiveProperty<float> _Stream;

        private void Start()
        {
            Stream.Value = _Default;
        }
        void IVariable<float>.Set(float v)
        {
            Stream.Value = v;
        }

        float IVariable<float>.Get()
        {
            return Stream.Value;
        }

        IObservable<float> IVariable<float>.OnStream()
        {
            return Stream;
        }
    }
}
