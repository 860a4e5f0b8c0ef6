/*
 * Plays an endless bob-and-pulse on its GameObject. Each cycle waits _Delay, moves local Y to
 * _OffsetY (an absolute position, not an offset) and scales to _Scale over _Sec, ping-pongs back,
 * and then starts again.
 */
using UnityEngine;

namespace LansaNo.App.Timeline
{
    public class CharacterAnimation : MonoBehaviour
    {
        [SerializeField] private float _Scale = 1.1f;
        [SerializeField] private float _OffsetY = 0.1f;
        [SerializeField] private float _Sec = 0.2f;
        [SerializeField] private float _Delay = 0.5f;

        private void Start()
        {
            // Declared before its real body so that the lambda can pass itself to setOnComplete.
            // With the defaults, one cycle lasts 0.5 + 0.2 × 2 = 0.9 seconds.
            var anim = new System.Action(() =>{});
            anim = () => 
            {                
                LeanTween
                    .moveLocalY(this.gameObject, _OffsetY, this._Sec)
                    .setDelay(this._Delay)
                    .setLoopPingPong(1);
                LeanTween
                    .scale(this.gameObject, Vector3.one * this._Scale, this._Sec)
                    .setDelay(this._Delay)
                    .setLoopPingPong(1)
                    .setOnComplete(anim);
            };
            anim();
        }
    }
}
