/*
 * Reloads the current scene when the attached button is clicked, reporting a retry to Adbrix
 * first.
 */
namespace LansaNo.App.Action
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using LansaNo.App.Manager;
    using LansaNo.Core;
    using LansaNo.App.Scene;
    using Sdk;
    using UniRx;
    using UniRx.Triggers;

    public class SceneReload : MonoBehaviour
    {
        void Start()
        {
            Stage stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();
            // ThrottleFirst ignores further clicks within 0.1 s of the one it accepts.
            GetComponent<Button>().OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    // Resets the time scale so a paused game does not carry over into the reloaded
                    // scene.
                    Time.timeScale = 1.0f;
                    Adbrix.Retention(Adbrix.Type.Retry, stage.LevelType, stage.LevelNo);
                    StartCoroutine(WaitLoadScene());
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                });
        }

        /// <summary>
        /// Waits one frame so the click handler, including the sound effect, finishes before the
        /// scene reloads.
        /// </summary>
        IEnumerator WaitLoadScene()
        {
            yield return null;
            Singleton<App.Manager.SceneManager>.Instance?.Reload();
        }
    }
}
