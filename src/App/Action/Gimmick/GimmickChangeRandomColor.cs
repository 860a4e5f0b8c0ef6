/*
 * While enabled, gives the first child SpriteRenderer a new random opaque color every 0.1 s, with
 * each channel between 0.5 and 1.
 */
using UniRx;
using UniRx.Triggers;
using Random = UnityEngine.Random;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickChangeRandomColor : UnityEngine.MonoBehaviour
    {
        private const float _Interval = 0.1f;

        private void Start()
        {
            var sr = GetComponentInChildren<UnityEngine.SpriteRenderer>();
            float timer = 0;
            // The UniRx Update trigger keeps firing when this component is disabled, so the
            // enabled filter is what pauses it.
            this.UpdateAsObservable().Where(_ => enabled).Subscribe(_ =>
            {
                timer += UnityEngine.Time.deltaTime;
                if (timer >= _Interval)
                {
                    // Resetting to zero instead of subtracting drops any overshoot, so intervals
                    // can run a little longer than 0.1 s.
                    timer = 0;
                    sr.color = new UnityEngine.Color(Random.Range(0.5f, 1.0f), Random.Range(0.5f, 1.0f),
                        Random.Range(0.5f, 1.0f), 1.0f);
                }
            });
        }
    }
}
