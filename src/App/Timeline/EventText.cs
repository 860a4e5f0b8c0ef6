/*
 * Timeline behaviour that shows one event text through EventTextAnimation and can hold the
 * timeline until the reader dismisses it. StopType chooses when the hold happens: Start pauses the
 * director as soon as the clip plays, and End pauses it when the clip pauses. In both cases the
 * director resumes once the animation callback sets _StreamFinish. EventTextAsset fills the public
 * fields when the playable is created.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using LansaNo.Utility;

namespace LansaNo.App.Timeline
{
    public class EventText : PlayableBehaviour
    {
        public PlayableDirector Director;
        public GameObject Event;
        public string TextId;
        public StopType StopType;
        public float Speed;
        /// <summary>
        /// Set to true only by the text animation callback. Because it is a ReactiveProperty, a
        /// later subscriber receives the current value at once, so a text that is already dismissed
        /// resumes the director immediately.
        /// </summary>
        private ReactiveProperty<bool> _StreamFinish = new ReactiveProperty<bool>();
        private bool _IsPlay;

        public override void OnGraphStart(Playable playable)
        {
        }

        public override void OnGraphStop(Playable playable)
        {
        }

        // called when the state of the playable is set to Play
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Stops the text from being run again if the play state is entered a second time.
            if (_IsPlay) return;
            _IsPlay = true;
            if (this.StopType == StopType.Start)
            {
                this.Director.Pause();
            }
            var textAnimation = this.Event.GetComponent<EventTextAnimation>();
            // TextData.Get turns the id into the message, and Speed is in characters per second.
            textAnimation.Run(TextData.Get(this.TextId), this.Speed, () => { this._StreamFinish.Value = true; });
            this._StreamFinish
               .Where(x => x)
               .Where(_ => this.StopType == StopType.Start)
               .Subscribe(x => this.Director.Resume());

        }

        // called when the state of the playable is set to Paused
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            // A pause at clip time 0 means the clip has not advanced yet, so nothing is held.
            if (playable.GetTime() == 0) return;

            if (_IsPlay)
            {
                // For End, the hold starts only once the clip stops playing. If the text was
                // already dismissed, the subscription below resumes the director straight away.
                if (this.StopType == StopType.End)
                {
                    this.Director.Pause();
                }
                this._StreamFinish
                   .Where(x => x)
                   .Where(_ => this.StopType == StopType.End)
                   .Subscribe(x => this.Director.Resume());
            }
        }

        // called each frame while the state is set to Play
        public override void PrepareFrame(Playable playable, FrameData info)
        {
        }
    }
}
