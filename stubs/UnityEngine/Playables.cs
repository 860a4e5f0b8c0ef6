// Stand-in for Unity's Playables and Timeline: a PlayableDirector plays the timeline handed to it
// (a TimelineAsset of clips, each a PlayableAsset with a start and a length) on the frame clock.
// On play each clip's asset makes its ScriptPlayable (exposed references resolve through the
// director); as the frames pass each behaviour gets OnBehaviourPlay when its clip starts or the
// director resumes, PrepareFrame and ProcessFrame while it plays, and OnBehaviourPause when its
// clip ends or the director pauses. At the timeline's end the director stops, raising stopped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace UnityEngine
{
    public readonly struct PropertyName : IEquatable<PropertyName>
    {
        readonly string _name;
        public PropertyName(string name) { _name = name ?? ""; }
        public static implicit operator PropertyName(string name) => new PropertyName(name);
        public bool Equals(PropertyName other) => (_name ?? "") == (other._name ?? "");
        public override bool Equals(object obj) => obj is PropertyName p && Equals(p);
        public override int GetHashCode() => (_name ?? "").GetHashCode();
        public override string ToString() => _name ?? "";
    }

    /// <summary>The scene objects an asset names by id (a PlayableDirector holds them).</summary>
    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    /// <summary>A scene object named by an asset: found by its name in the resolver, else the default.</summary>
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            var valid = false;
            var value = resolver?.GetReferenceValue(exposedName, out valid);
            return (valid ? value : defaultValue) as T;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
    }

    internal sealed class PlayableNode
    {
        public PlayableBehaviour Behaviour;
        public double Time;
        public bool Active;
    }

    /// <summary>A clip's playable: its behaviour and its time from the clip's start.</summary>
    public struct Playable
    {
        internal PlayableNode _node;
        public double GetTime() => _node?.Time ?? 0;
    }

    /// <summary>The graph a director builds when it plays; it resolves exposed references.</summary>
    public struct PlayableGraph
    {
        internal PlayableDirector _director;
        public IExposedPropertyTable GetResolver() => _director;
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        Playable _playable;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
            => new ScriptPlayable<T> { _playable = new Playable { _node = new PlayableNode { Behaviour = new T() } } };

        public T GetBehaviour() => (T)_playable._node?.Behaviour;
        public static implicit operator Playable(ScriptPlayable<T> playable) => playable._playable;
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => 0;
    }

    public class PlayableDirector : MonoBehaviour, IExposedPropertyTable
    {
        readonly Dictionary<PropertyName, Object> _references = new Dictionary<PropertyName, Object>();
        List<(TimelineClip clip, Playable playable)> _graph;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public bool playOnAwake { get; set; } = true;
        public PlayableAsset playableAsset { get; set; }
        public double duration => playableAsset?.duration ?? 0;
        public double time { get; set; }
        public PlayState state { get; private set; }

        public void SetReferenceValue(PropertyName id, Object value) => _references[id] = value;
        public Object GetReferenceValue(PropertyName id, out bool idValid) => (idValid = _references.TryGetValue(id, out var v)) ? v : null;

        void Start() { if (playOnAwake) Play(); }

        void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            Evaluate(Time.deltaTime);
            if (state == PlayState.Playing && time >= duration) Stop();
        }

        /// <summary>Builds the graph if it has none, then plays on from the current time.</summary>
        public void Play()
        {
            if (playableAsset == null || state == PlayState.Playing) return;
            if (_graph == null)
            {
                var graph = new PlayableGraph { _director = this };
                _graph = ((playableAsset as TimelineAsset)?.GetClips() ?? Enumerable.Empty<TimelineClip>())
                    .Select(c => (c, ((PlayableAsset)c.asset).CreatePlayable(graph, gameObject))).ToList();
                Each(n => true, (b, p) => b.OnGraphStart(p));
            }
            state = PlayState.Playing;
            played?.Invoke(this);
            Each(n => n.Active, (b, p) => b.OnBehaviourPlay(p, default));
            Evaluate(0);
        }

        public void Resume() => Play();

        public void Pause()
        {
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            Each(n => n.Active, (b, p) => b.OnBehaviourPause(p, default));
            paused?.Invoke(this);
        }

        public void Stop()
        {
            state = PlayState.Paused;
            if (_graph != null)
            {
                Each(n => n.Active, (b, p) => b.OnBehaviourPause(p, default));
                Each(n => true, (b, p) => b.OnGraphStop(p));
            }
            _graph = null;
            state = PlayState.Paused;
            time = 0;
            stopped?.Invoke(this);
        }

        /// <summary>Starts the clips the time has reached, plays those it is in and pauses those it has left.</summary>
        void Evaluate(float deltaTime)
        {
            var info = new FrameData { deltaTime = deltaTime };
            foreach (var (clip, playable) in _graph?.ToList() ?? new List<(TimelineClip, Playable)>())
            {
                var node = playable._node;
                if (_graph == null) return;
                if (node == null) continue;
                var inside = time >= clip.start && time < clip.end;
                node.Time = Math.Min(Math.Max(time - clip.start, 0), clip.duration);
                if (inside && !node.Active && state == PlayState.Playing)
                {
                    node.Active = true;
                    Call(() => node.Behaviour.OnBehaviourPlay(playable, info));
                }
                if (inside && node.Active && state == PlayState.Playing)
                {
                    Call(() => node.Behaviour.PrepareFrame(playable, info));
                    Call(() => node.Behaviour.ProcessFrame(playable, info, null));
                }
                if (!inside && node.Active)
                {
                    node.Active = false;
                    Call(() => node.Behaviour.OnBehaviourPause(playable, info));
                }
            }
        }

        void Each(Func<PlayableNode, bool> which, Action<PlayableBehaviour, Playable> call)
        {
            foreach (var (_, playable) in _graph?.ToList() ?? new List<(TimelineClip, Playable)>())
            {
                if (playable._node != null && which(playable._node)) Call(() => call(playable._node.Behaviour, playable));
            }
        }

        /// <summary>An exception in a behaviour is logged, as Unity does, and the others still run.</summary>
        static void Call(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
        public Object asset { get; set; }
    }

    /// <summary>The clips a director plays; it lasts until its last clip ends, or fixedDuration when that is set.</summary>
    public class TimelineAsset : PlayableAsset
    {
        readonly List<TimelineClip> _clips = new List<TimelineClip>();

        public double fixedDuration { get; set; }
        public override double duration => fixedDuration > 0 ? fixedDuration : _clips.Select(c => c.end).DefaultIfEmpty(0).Max();

        public IEnumerable<TimelineClip> GetClips() => _clips;

        public TimelineClip CreateClip(PlayableAsset asset, double start, double duration)
        {
            var clip = new TimelineClip { asset = asset, start = start, duration = duration };
            _clips.Add(clip);
            return clip;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => default;
    }
}
