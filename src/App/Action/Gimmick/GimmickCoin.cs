/*
 * Fires the "IsPlay" animator trigger each time the object is activated. Turning it off and then
 * on again replays the animation.
 */
using DG.Tweening;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickCoin : MonoBehaviour
    {
        [SerializeField] private Animator _Anim;
        [SerializeField] private TextMesh _TextMesh;
        private Tween _AlphaTween;

        private void Start()
        {
        }

        private void OnEnable()
        {
            _Anim?.SetTrigger("IsPlay");
        }
    }
}
