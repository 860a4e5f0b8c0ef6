/*
 * Base for box gimmicks: it plays the "IsAction" trigger on every direct child named "Box", then
 * waits until the animation is 70% through. After that it calls the EndBoxAction hook that
 * subclasses override.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickBoxBase : MonoBehaviour
    {
        private List<Animator> _Anims = new List<Animator>();

        /// <summary>
        /// Only direct children are checked, not deeper ones. Subclasses that override this must
        /// call base.Awake so the list gets filled.
        /// </summary>
        protected virtual void Awake()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).gameObject;
                if (child.name.Equals("Box"))
                {
                    _Anims.Add(child.GetComponent<Animator>());
                }
            }
        }

        protected void StartBoxAction()
        {
            _Anims.ForEach(x => { x.SetTrigger("IsAction"); });
            StartCoroutine(WaitAnimAction());
        }

        /// <summary>
        /// Polls only the first animator once per frame, so at least one "Box" child is needed. The
        /// others are assumed to run in step with it.
        /// </summary>
        private System.Collections.IEnumerator WaitAnimAction()
        {
            while (true)
            {
                var info = _Anims[0].GetCurrentAnimatorStateInfo(0);
                if (info.IsName("Action") && info.normalizedTime >= 0.7f)
                {
                    EndBoxAction();
                    break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Runs once for each StartBoxAction, after the "Action" state reaches 0.7 normalized time.
        /// </summary>
        protected virtual void EndBoxAction()
        {
        }
    }
}
