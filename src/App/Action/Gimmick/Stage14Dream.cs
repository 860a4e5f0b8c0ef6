/*
 * Keeps this object across scene loads once stage 14 has been entered, and removes it depending on
 * which scene comes next. It is destroyed at once unless the save data marks stage 14 as entered.
 * Otherwise it hides the goal and becomes DontDestroyOnLoad the first time its child button
 * becomes active. Three subscriptions to the scene-change stream then decide, by scene name,
 * whether to keep, show, hide or destroy it. In several cases destruction waits until a game-clear
 * stream emits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Core;
using LansaNo.Utility;

namespace LansaNo.App.Action.Gimmick
{
    public class Stage14Dream : MonoBehaviour
    {
        private void Start()
        {
            if (!SaveManager.Instance.Game.Stage[14].IsEnter)
            {
                Destroy(this.gameObject);
                return;
            }

            // ObserveEveryValueChanged polls activeSelf every frame. Take(1) makes the object
            // persistent only on the first activation of the button.
            GetComponentInChildren<Button>(true)
                .gameObject.ObserveEveryValueChanged(x => x.activeSelf)
                .Where(x => x)
                .Take(1)
                .Subscribe(_ => { DontDestroyOnLoad(gameObject); });

            // FindWithTag returns null when no active object has the Goal tag, so this step needs
            // one in the current scene.
            var goal = GameObject.FindWithTag("Goal");
            goal.GetComponent<Collider2D>().enabled = false;
            goal.SetActive(false);

            Singleton<SceneManager>.Instance?.OnChangeScene()
                .Subscribe(x =>
                {
                    // Top, Menu, Select and Stage14 keep the object. The later subscriptions
                    // handle its canvas in those scenes.
                    if (x.Name.Equals(nameof(Top)) ||
                        x.Name.Equals(nameof(Menu)) ||
                        x.Name.Equals(nameof(LansaNo.App.Scene.Select)) ||
                        x.Name.Equals("Stage14"))
                        return;

                    // Moving to stage 12 or 13 destroys the object outright.
                    if (x.Name.Equals("Stage12") || x.Name.Equals("Stage13"))
                    {
                        Destroy(this.gameObject);
                        return;
                    }


                    // Any other scene whose name starts with Stage keeps the object until that
                    // scene's game-clear stream emits. Any non-stage scene destroys it
                    // immediately.
                    if (x.Name.StartsWith("Stage"))
                        GameObject.FindWithTag("GameClear/Root").GetComponent<IObservableDefault>()
                            .OnStream()
                            .Subscribe(_ => { Destroy(this.gameObject); })
                            .AddTo(this);
                    else
                        Destroy(this.gameObject);
                }).AddTo(this);


            // The canvas is shown in menu-type scenes and hidden in Stage14.
            var canvas = GetComponentInChildren<Canvas>();
            Singleton<SceneManager>.Instance?.OnChangeScene()
                .Where(x => x.Name.Equals(nameof(Top)) ||
                            x.Name.Equals(nameof(Menu)) ||
                            x.Name.Equals(nameof(LansaNo.App.Scene.Select)))
                .Subscribe(_ => { canvas.gameObject.SetActive(true); }).AddTo(this);

            Singleton<SceneManager>.Instance?.OnChangeScene()
                .Where(x => x.Name.Equals("Stage14"))
                .Subscribe(_ =>
                {
                    canvas.gameObject.SetActive(false);
                    var root = GameObject.FindWithTag("Canvas/Root");

                    root.transform.Find("Hud/ButtonHukidashi").GetComponent<Image>().enabled = true;


                    // In Stage14 the object lasts until the GameClear presenter's stream emits.
                    root.GetComponentInChildren<LansaNo.App.Action.Presenter.GameClear>().GetComponent<IObservableDefault>()
                        .OnStream()
                        .Subscribe(__ =>
                        {
                            Destroy(this.gameObject);
                        });
                }).AddTo(this);
        }
    }
}
