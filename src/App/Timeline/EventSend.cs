using UnityEngine;
using UnityEngine.Playables;
using LansaNo.App.Action;

namespace LansaNo.App.Timeline
{
    public class EventSend : UnityEngine.Playables.PlayableBehaviour
    {
        #region メンバ変数

        public GameObject Event;
        private bool _IsRun;

        #endregion

        #region PlayableBehaviourメソッド

        // called when the owning graph starts playing
        public override void OnGraphStart(UnityEngine.Playables.Playable playable)
        {
        }

        // called when the owning graph stops playing
        public override void OnGraphStop(UnityEngine.Playables.Playable playable)
        {
        }

        // called when the state of the playable is set to Play
        public override void OnBehaviourPlay(UnityEngine.Playables.Playable playable, UnityEngine.Playables.FrameData info)
        {
            // Stops a repeat send when the clip plays again, for example after the director pauses
            // and resumes.
            if (_IsRun) return;
            _IsRun = true;

            // Throws if no Event object was assigned in the asset.
            Event.SendEvent();
        }

        // called when the state of the playable is set to Paused
        public override void OnBehaviourPause(UnityEngine.Playables.Playable playable, UnityEngine.Playables.FrameData info)
        {
        }

        // called each frame while the state is set to Play
        public override void PrepareFrame(UnityEngine.Playables.Playable playable, UnityEngine.Playables.FrameData info)
        {
        }

        #endregion
    }
}
