/*
 * Popup that calls PlaySeDecide when it opens and again when it closes, through the UIBase open
 * and close streams.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using LansaNo.App.Manager;
using LansaNo.Core.UI;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// わこつギフト初めて起動演出
    /// </summary>
    public class FirstVisitedPresenter : UIBase
    {
        void Start()
        {
            // 開始
            OnOpen().Subscribe(_ =>
            {
                PlaySeDecide();
            });
            // 戻るで
            OnClose().Subscribe(_ =>
            {
                PlaySeDecide();
            });
        }
    }
}
