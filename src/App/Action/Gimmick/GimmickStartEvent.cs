/*
 * Calls SendEvent once on every non-null object in _GameObjects, in list order, on the frame after
 * Start, using a UniRx one-frame delay.
 */
using UniRx;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    // ギミック: Start で指定したイベントをコールする
    public class GimmickStartEvent : MonoBehaviour
    {
        [SerializeField] private System.Collections.Generic.List<GameObject> _GameObjects;

        private void Start()
        {
            // このコンポーネントを付けたオブジェクトの Start() が
            // 動くより後に全てのオブジェクトに SendEvent() するのが意図
            Observable.ReturnUnit()
                        .DelayFrame(1)
                        .Subscribe(_ =>
                        {
                        // ゲームオブジェクト指定のギミックをコールする
                        _GameObjects.ForEach(x =>
                            {
                                // Null entries are skipped, so empty slots in the list are
                                // allowed.
                                x?.SendEvent();
                            });
                        });
        }
    }
}
