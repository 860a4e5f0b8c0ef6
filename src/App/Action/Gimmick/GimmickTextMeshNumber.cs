/*
 * Shows the value of an int or float variable component on _Variable in this object's TextMesh,
 * rounding floats up to whole numbers. Two subscriptions share the local old, and both pass only
 * values that differ from it. The first runs a centered pop-in effect when _IsCenterView is set
 * and the new value is at or below _CenterViewNum. The second then stores the value and writes the
 * text. Because the first is subscribed earlier, its check runs before old is updated.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick
{
    // ギミック: カウント変数を表示
    public class GimmickTextMeshNumber : MonoBehaviour
    {
        [SerializeField] private GameObject _Variable;
        [SerializeField] private bool _IsCenterView = false;
        [SerializeField] private int _CenterViewNum = 3;
        [SerializeField] private float _CenterViewFontSize = 5.0f;
        [SerializeField] private float _CenterViewPosY = 11.0f;

        private void Start()
        {
            var text = GetComponent<TextMesh>();
            var scalable = GetComponent<TextMeshScalable>();

            var intVariable = _Variable.GetComponent<IVariable<int>>();
            var floatVariable = _Variable.GetComponent<IVariable<float>>();

            var old = 0;
            var stream = default(IObservable<int>);
            if (intVariable != null)
            {
                old = intVariable.Get();
                stream = intVariable.OnStream();
            }
            else if (floatVariable != null)
            {
                // Example: 2.1 becomes 3 and 3.0 stays 3, so every float above 2 and up to 3 shows
                // as 3.
                old = Mathf.CeilToInt(floatVariable.Get());
                stream = floatVariable.OnStream()
                            .Select(x => Mathf.CeilToInt(x));
            }

            // StreamVariable は ReactiveProperty なので、空でも1回はSendなりします

            stream.Where(x => old != x)
                    .Where(_ => _IsCenterView == true)
                    .Where(x => x <= _CenterViewNum)
                    .Subscribe(_ =>
                    {
                        // Centers horizontally on the main camera at a fixed height.
                        transform.SetPositionX(Camera.main.transform.position.x);
                        transform.SetPositionY(_CenterViewPosY);
                        // Starts one unit larger and shrinks back to _CenterViewFontSize over 0.5
                        // seconds while the alpha fades from 0 to 1.
                        scalable.FontScale = _CenterViewFontSize + 1.0f;
                        LeanTween.value(scalable.FontScale, _CenterViewFontSize, 0.5f)
                            .setOnUpdate((x) =>
                            {
                                scalable.FontScale = x;
                            });
                        var color = text.color;
                        color.a = 0.0f;
                        text.color = color;
                        LeanTween.value(color.a, 1.0f, 0.5f)
                            .setOnUpdate((x) =>
                            {
                                color.a = x;
                                text.color = color;
                            });
                    });
            // Records each new value so that repeats are filtered out, then writes it as the text.
            stream.Where(x => old != x)
                    .Subscribe(x =>
                    {
                        old = x;
                        text.text = string.Format("{0}", x);
                    });
        }
    }
}
