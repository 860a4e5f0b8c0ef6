namespace LansaNo.App.Action
{
    using UnityEngine;
    using LansaNo.App.Manager;
    using LansaNo.Core;
    using LansaNo.Utility;

    /// <summary>
    /// Creates each shared manager from its prefab only when no instance exists yet, so every scene
    /// can carry this component without spawning duplicates.
    /// </summary>
    [DisallowMultipleComponent]
    public class ManagerSetter : MonoBehaviour
    {
        [SerializeField] GameObject _PrefabSaveManager = null;
        [SerializeField] GameObject _PrefabSoundManager = null;
        [SerializeField] GameObject _PrefabUIManager = null;
        [SerializeField] GameObject _PrefabTextData = null;
        [SerializeField] GameObject _PrefabFadeManager = null;
        [SerializeField] GameObject _PrefabSceneManager = null;
        [SerializeField] GameObject _PrefabDataStageManager = null;

        /// <summary>
        /// This runs in Awake so that the managers exist before other components' Start methods use
        /// them. The check relies on each spawned manager registering its own instance.
        /// </summary>
        void Awake()
        {
            if (SaveManager.Instance == null)
            {
                Instantiate(_PrefabSaveManager);
            }

            if (SoundManager.Instance == null)
            {
                Instantiate(_PrefabSoundManager);
            }

            if (UIManager.Instance == null)
            {
                Instantiate(_PrefabUIManager);
            }

            // TextData is checked by its IsInstancing flag rather than by an Instance value.
            if (TextData.IsInstancing == false)
            {
                Instantiate(_PrefabTextData);
            }

            if (Singleton<LansaNo.Core.FadeManager>.Instance == null)
            {
                Instantiate(_PrefabFadeManager);
            }

            if (Singleton<App.Manager.SceneManager>.Instance == null)
            {
                Instantiate(_PrefabSceneManager);
            }

            if (Singleton<DataManager>.Instance == null)
            {
                Instantiate(_PrefabDataStageManager);
            }
        }
    }
}
