using UnityEngine;
using UnityEngine.Playables;

namespace LansaNo.App.Timeline
{
    public class Jump : PlayableBehaviour
    {
        #region メンバ変数
        public JumpAsset.Parameter Parameter;
        public PlayableGraph Graph;
        private bool _IsOnce;
        private const float JumpOffset = 0.5f;
        #endregion

        // called when the owning graph starts playing
        public override void OnGraphStart(Playable playable)
        {
        }

        // called when the owning graph stops playing
        public override void OnGraphStop(Playable playable)
        {
        }

        // called when the state of the playable is set to Play
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // The jumps run only once for each behaviour, even if the clip plays again.
            if (_IsOnce) return;
            _IsOnce = true;
            var go = this.Parameter.Target.Resolve(Graph.GetResolver());
            var startY = go.transform.position.y;
            // Each jump rises JumpOffset for 0.15 seconds, then drops for 0.05 seconds, then waits
            // 0.1 seconds. With Count 2 that is about 0.5 seconds in all. A Count of zero or less
            // gives no jumps.
            var sq = LeanTween.sequence(true);
            for (var i = 0; i < Parameter.Count; i++)
            {
                // The drop back down is started from the rise's completion and is not part of the
                // sequence. The 0.1 second wait covers the 0.05 second drop.
                sq.append(LeanTween.moveY(go, startY + JumpOffset, 0.15f)
                    .setOnComplete(() => { LeanTween.moveY(go, startY, 0.05f).setEaseInSine(); })
                    .setEaseOutSine());
                sq.append(0.1f);
            }

            // The director is paused now and resumed only after the last jump step, so the
            // timeline waits for the jumps to finish.
            if (this.Parameter.IsStop)
            {
                this.Parameter.Director.Pause();
                sq.append(() => this.Parameter.Director.Resume());
            }
        }

        // called when the state of the playable is set to Paused
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        // called each frame while the state is set to Play
        public override void PrepareFrame(Playable playable, FrameData info)
        {
        }
    }
}
