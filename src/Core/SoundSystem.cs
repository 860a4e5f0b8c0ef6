/*
 * Plays background music and sound effects by index into the two clip lists, on one object that
 * keeps itself across scene loads. The BGM has one looping AudioSource. Each SE gets a fresh
 * AudioSource that is destroyed when it ends or is stopped. Update drives both the BGM fade and
 * the release of finished SEs, and new SEs take the current mute flags when they start.
 */
namespace LansaNo.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// BGM by id with fades and SE by id with handles, on AudioSources of this object; kept across
    /// scenes. Ids index the clip lists; -1 is no BGM.
    /// </summary>
    public abstract class SoundSystem : Singleton<SoundSystem>
    {
        [SerializeField] protected List<AudioClip> _Bgm = new List<AudioClip>();
        [SerializeField] protected List<AudioClip> _Se = new List<AudioClip>();

        /// <summary>
        /// One playing SE: Id and Handle must both match for StopSe or IsPlayingSe to find it, so a
        /// handle kept after release matches nothing.
        /// </summary>
        class SeHandle
        {
            public int Id;
            public int Handle;
            public float EndTime;
            public AudioSource Source;
        }

        readonly List<SeHandle> _PlayingSe = new List<SeHandle>();
        AudioSource _BgmSource;
        int _BgmId = -1;
        /// <summary>
        /// Counts handles upward from zero; the first SE gets 1, so -1 from PlaySe never clashes
        /// with a real handle.
        /// </summary>
        int _LastHandle;
        float _FadeFrom;
        float _FadeTo = 1f;
        float _FadeSec;
        float _FadeTime;
        bool _IsSe = true;
        bool _IsBgm = true;
        bool _IsMute;

        public bool IsPlayingVoice { get; set; }

        protected virtual void Awake()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            _BgmSource = gameObject.AddComponent<AudioSource>();
            _BgmSource.loop = true;
        }

        void Update()
        {
            UpdateBgm();
            UpdateSe();
        }

        /// <summary>Moves the BGM volume along its fade; a fade to silence stops the BGM.</summary>
        protected virtual void UpdateBgm()
        {
            if (_FadeTime >= _FadeSec)
            {
                return;
            }
            // Unscaled time keeps fades moving while Time.timeScale is zero. Example: a fade from
            // 0 to 1 over 2 s sets the volume to 0.25 after 0.5 s.
            _FadeTime += Time.unscaledDeltaTime;
            _BgmSource.volume = Mathf.Lerp(_FadeFrom, _FadeTo, _FadeSec <= 0 ? 1 : _FadeTime / _FadeSec);
            if (_FadeTime >= _FadeSec && _FadeTo <= 0)
            {
                _BgmSource.Stop();
                _BgmId = -1;
            }
        }

        /// <summary>Releases the SE handles whose clip has played to its end.</summary>
        protected virtual void UpdateSe()
        {
            // ToList copies the finished entries first, because Release removes them from the list
            // being searched.
            foreach (var se in _PlayingSe.Where(x => Time.unscaledTime >= x.EndTime).ToList())
            {
                Release(se);
            }
        }

        public void SetSoundSetting(bool isSe, bool isBgm)
        {
            _IsSe = isSe;
            _IsBgm = isBgm;
            ApplyMute();
        }

        public void SoundMute(bool isMute)
        {
            _IsMute = isMute;
            ApplyMute();
        }

        void ApplyMute()
        {
            if (_BgmSource != null)
            {
                // The null check covers calls made before Awake has added the BGM source.
                _BgmSource.mute = _IsMute || !_IsBgm;
            }
            _PlayingSe.ForEach(x => x.Source.mute = _IsMute || !_IsSe);
        }

        public void PlayBgm(int id, float fadeSec)
        {
            if (id < 0 || id >= _Bgm.Count)
            {
                StopBgm(_BgmId, fadeSec);
                return;
            }
            // The same track already playing is left as it is, without a restart or a new fade-in.
            if (id == _BgmId && _BgmSource.isPlaying)
            {
                return;
            }
            _BgmId = id;
            _BgmSource.clip = _Bgm[id];
            _BgmSource.Play();
            Fade(0f, 1f, fadeSec);
        }

        public void StopBgm(int id, float fadeSec)
        {
            // A negative id stops whatever BGM plays; a non-negative id stops it only when it is
            // the current one.
            if (_BgmId < 0 || (id >= 0 && id != _BgmId))
            {
                return;
            }
            Fade(_BgmSource.volume, 0f, fadeSec);
            // With no fade time, the fade is advanced at once by the last frame's unscaled delta,
            // so the stop can take effect within this call.
            if (fadeSec <= 0)
            {
                UpdateBgm();
            }
        }

        void Fade(float from, float to, float sec)
        {
            _FadeFrom = from;
            _FadeTo = to;
            // The floor keeps the division in UpdateBgm from being by zero and makes a zero-length
            // fade finish on its next step.
            _FadeSec = Mathf.Max(sec, 0.0001f);
            _FadeTime = 0;
            _BgmSource.volume = from;
        }

        public void PauseBgm()
        {
            _BgmSource.Pause();
        }

        public void ResumeBgm()
        {
            if (_BgmId >= 0)
            {
                _BgmSource.UnPause();
            }
        }

        /// <summary>Plays an SE and returns its handle, or -1 when the id has no clip.</summary>
        public int PlaySe(int id)
        {
            if (id < 0 || id >= _Se.Count || _Se[id] == null)
            {
                return -1;
            }
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = _Se[id];
            source.mute = _IsMute || !_IsSe;
            source.Play();
            var se = new SeHandle { Id = id, Handle = ++_LastHandle, EndTime = Time.unscaledTime + _Se[id].length, Source = source };
            _PlayingSe.Add(se);
            return se.Handle;
        }

        public void StopSe(int id, int handle)
        {
            var se = _PlayingSe.Find(x => x.Id == id && x.Handle == handle);
            if (se != null)
            {
                Release(se);
            }
        }

        public bool IsPlayingSe(int id, int handle)
        {
            return _PlayingSe.Exists(x => x.Id == id && x.Handle == handle);
        }

        void Release(SeHandle se)
        {
            se.Source.Stop();
            Destroy(se.Source);
            _PlayingSe.Remove(se);
        }
    }
}
