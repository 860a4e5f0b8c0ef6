/*
 * Adds a clear route on the title screen while this object exists. Start moves the game-clear
 * presenter under this object's canvas. Moving to any scene other than Top destroys the object,
 * while arriving at Top makes the title logo clickable. The first click blocks input, animates a
 * check mark, spawns a clear effect and shows game clear. Once that screen's first child is
 * active, input returns, and the Back or Next button destroys the object. The stage gimmick's
 * first emission also destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Action.Presenter;
using LansaNo.App.Manager;
using LansaNo.Core;
using LansaNo.Utility;

namespace LansaNo.App.Action.Gimmick
{
    public class Stage15Clear : MonoBehaviour
    {
        [SerializeField] private GameObject _CheckMark;
        [SerializeField] private GameObject _StageGimmick;
        [SerializeField] private GameObject _PrefabEffectClear;

        private void Start()
        {
            // The lookup includes inactive children, so the presenter is found even while hidden.
            // It is reparented at the end of Start.
            var gameClear = GameObject.FindWithTag("Canvas/Root")
                .GetComponentInChildren<LansaNo.App.Action.Presenter.GameClear>(true);

            Singleton<SceneManager>.Instance.OnChangeScene()
                .Where(x => !x.Name.Equals(nameof(Scene.Top)))
                .Subscribe(x => { Destroy(this.gameObject); }).AddTo(this);
            
            Singleton<SceneManager>.Instance.OnChangeScene()
                .Where(x => x.Name.Equals(nameof(Scene.Top)))
                .Subscribe(x =>
                {
                    var logo = GameObject.FindWithTag("Top/Logo");
                    // The Button is added at runtime with no transition, so the logo shows no
                    // visual change on press. Take(1) accepts only the first click.
                    var button = logo.AddComponent<Button>();
                    button.transition = Selectable.Transition.None;
                    button.OnClickAsObservable().Take(1)
                    .Subscribe(_ =>
                    {
                        // Input stays off until the game-clear screen is active, so no further
                        // clicks land during the tween.
                        Utility.EventSystemController.IsEnable = false;
                        _CheckMark.SetActive(true);
                        var pos = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        _CheckMark.transform.position = pos;
                        _CheckMark.transform.localScale = Vector3.one * 2f;
                        LeanTween.scale(_CheckMark, Vector3.one, 0.3f).setOnComplete(() =>
                        {
                            var effect = Instantiate(_PrefabEffectClear, this.transform);
                            effect.transform.position = pos;
                            // The particles are put on the UI sorting layer.
                            effect.GetComponentInChildren<ParticleSystemRenderer>().sortingLayerName = "UI";
                            
                            UIManager.Instance?.ShowGameClear(this);
                        });

                        // This polls the presenter's first child every frame. Its first activation
                        // marks the game-clear screen as shown.
                        gameClear.transform.GetChild(0).gameObject.ObserveEveryValueChanged(y => y.activeSelf)
                            .Where(y => y)
                            .Take(1)
                            .Subscribe(__ =>                         
                            {
                                Utility.EventSystemController.IsEnable = true;
                                GameObject.FindWithTag("GameClear/Back").GetComponent<Button>().OnClickAsObservable()
                                    .Merge(GameObject.FindWithTag("GameClear/Next").GetComponent<Button>()
                                        .OnClickAsObservable())
                                    .Take(1)
                                    .Subscribe(___ =>
                                    {
                                        // Either button restores the title music before the object
                                        // goes away.
                                        SoundManager.Instance.PlayBgm(SoundManager.Bgm.Top);
                                        Destroy(this.gameObject);
                                    });
                            });
                    }).AddTo(this);
                }).AddTo(this);
            
            _StageGimmick.GetComponent<IObservableDefault>().OnStream()
                .Take(1)
                .Subscribe(_ =>
                {
                    Destroy(gameObject);
                }).AddTo(this);

            
            // Passing false means the presenter keeps its local position, rotation and scale under
            // the new canvas.
            gameClear.transform.SetParent(GetComponentInChildren<Canvas>(true).transform, false);
        }
    }
}
