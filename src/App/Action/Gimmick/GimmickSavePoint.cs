/*
 * A numbered checkpoint whose state at Start depends on the CheckPointNo saved for the current
 * stage. If the saved number matches _No, the point is hidden and the player is placed at it. If a
 * higher number is saved, the point is only hidden. Otherwise it waits for the player, records
 * _No, saves, and plays a fly-away animation.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.App.Action.Player;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickSavePoint : MonoBehaviour {
        [SerializeField]
        private bool _IsHidden;
        [SerializeField]
        private Transform _Revive;
        [SerializeField]
        private int _No = 1;

        private void Start() {
            var save = SaveManager.Instance.Game.Stage;
            var stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();
            var no = stage.StageNo;
            // 戻ってきたときはセーブデータからの復元
            if (save[no].CheckPointNo > 0 && save[no].CheckPointNo == this._No) {
                // For example, with _No 2, a saved 2 revives the player here, a saved 3 only hides
                // this point, and 0 or 1 leaves it active.
                this.gameObject.SetActive(false);
                var resurrection = this.transform.position;
                if (this._Revive != null) {
                    resurrection = this._Revive.position;
                } else {
                    // Without a _Revive transform, the player appears one unit above the
                    // checkpoint.
                    resurrection.y++;
                }
                var player = GameObject.FindWithTag("Player").GetComponent<Rigidbody2D>();
                player.position = resurrection;
            } else if (save[no].CheckPointNo > 0 && save[no].CheckPointNo > this._No) {
                this.gameObject.SetActive(false);
            } else {
                if (this._IsHidden) {
                    this.gameObject.SetActiveChild(false);
                }
                this.OnTriggerEnter2DAsObservable()
                    .Where(x => x.CompareTag("Player"))
                    .Take(1)
                    .Subscribe(x =>
                    {
                        stage.SaveGetStarCoin();
                        save[no].CheckPointNo = this._No;
                        // Saving runs on the thread pool so the touch handler does not wait for
                        // it. CheckPointNo is set first so that the write includes this point.
                        Scheduler
                            .ThreadPool
                            .Schedule(() =>
                            {
                                SaveManager.Instance.Save();
                            });
                        // dir is true when the player is left of or level with the point. The
                        // point then flies one unit right and 1.5 up while spinning two turns,
                        // fades out over 0.3 s, and is deactivated.
                        var dir = (x.transform.position.x <= this.transform.position.x);
                        LeanTween
                            .move(this.gameObject, this.transform.position + new Vector3((dir) ? 1 : -1, 1.5f),
                                0.3f);
                        LeanTween
                            .rotateLocal(this.gameObject, new Vector3(0, 0, 360*2*((dir) ? 1 : -1)), 0.3f);
                        LeanTween
                            .alpha(this.gameObject, 0f, 0.3f)
                            .setOnComplete(() => {
                                this.gameObject.SetActive(false);
                            });
                        SoundManager.Instance?.PlaySe(SoundManager.Se.Save);
                    });
            }
        }
    }
}
