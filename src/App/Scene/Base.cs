namespace LansaNo.App.Scene
{
    using LansaNo.App.Manager;
    using LansaNo.Core;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// Events of a scene's life, sent by SceneManager.
    /// </summary>
    public enum SceneEvent
    {
        PreLoad,
        Loaded,
        Showed,
        Hide,
        Hidden
    }

    /// <summary>
    /// Base of the scene classes: runs Init from Awake, adds its scene to SceneManager and answers
    /// the scene's Loaded and Hide events with their CallbackAnim, so that Showed or Hidden follow;
    /// removes the scene again when it is destroyed.
    /// </summary>
    public abstract class Base : MonoBehaviour
    {
        string _SceneName;

        /// <summary>What the scene was changed to with (SceneManager.Change's param).</summary>
        protected object Param { get; private set; }

        void Awake()
        {
            _SceneName = gameObject.scene.name;
            Singleton<SceneManager>.Instance?.Add(_SceneName)
                .Where(x => x.Name == _SceneName)
                .Where(x => x.Event == SceneEvent.Loaded || x.Event == SceneEvent.Hide)
                .Subscribe(x =>
                {
                    if (x.Event == SceneEvent.Loaded)
                    {
                        Param = x.Param;
                    }
                    x.CallbackAnim?.Invoke();
                })
                .AddTo(this);
            Init();
        }

        protected virtual void Init()
        {
        }

        protected void PlaySe()
        {
            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
        }

        void OnDestroy()
        {
            Singleton<SceneManager>.Instance?.Remove(_SceneName);
        }
    }
}
