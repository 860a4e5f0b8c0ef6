// Stand-in for Unity's Playables (PlayableDirector): a timeline with nothing to show that plays
// for its duration on the frame clock and then stops, raising stopped.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : MonoBehaviour
    {
        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public bool playOnAwake { get; set; } = true;
        public double duration { get; set; } = 1.0;
        public double time { get; set; }
        public PlayState state { get; private set; }

        void Start() { if (playOnAwake) Play(); }

        void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }

        public void Play() { state = PlayState.Playing; played?.Invoke(this); }
        public void Pause() { state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() => state = PlayState.Playing;

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0;
            stopped?.Invoke(this);
        }
    }
}
