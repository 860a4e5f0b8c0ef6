/*
 * Tweens the BlurOptimized effect on the main camera from its current settings to the serialized
 * targets over _Sec seconds. The effect is enabled at once and disabled when the iterations tween
 * completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace LansaNo.App.Action.Event
{
    public class EventBlurOptimized : MonoBehaviour, IReceiveMessage
    {
        [SerializeField, Range(0, 2)]
        private int _Downsample = 1;
        [SerializeField, Range(0, 10)]
        private float _BlurSize = 3f;
        [SerializeField, Range(1, 4)]
        private int _BlurIterations = 2;

        [SerializeField]
        private float _Sec;

        void IReceiveMessage.OnReceive()
        {
            var bo = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
            // Integer settings are tweened as floats and rounded up, so a tween from 0 to 1 sets
            // downsample to 1 as soon as x passes 0.
            LeanTween.value(bo.downsample, _Downsample, _Sec).setOnUpdate(x => { bo.downsample = Mathf.CeilToInt(x); });
            LeanTween.value(bo.blurSize, _BlurSize, _Sec).setOnUpdate(x => { bo.blurSize = x; });
            LeanTween.value(bo.blurIterations, _BlurIterations, _Sec).setOnUpdate(x => { bo.blurIterations = Mathf.CeilToInt(x); }).setOnComplete(() => bo.enabled = false);
            bo.enabled = true;
        }
    }
}
