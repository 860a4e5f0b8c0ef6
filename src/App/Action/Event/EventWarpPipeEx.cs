/*
 * Moves a tagged object through a pipe when it enters this trigger, in two one-second linear legs.
 * The first leg slides the object 1.5 world units in the _PipeFrom direction from where it touched
 * the trigger. The object is then placed 1.5 units from _Trans on the side opposite _PipeTo, and
 * the second leg moves it onto _Trans. _StartAct fires when the first leg begins, and _CompleteAct
 * fires only after the second leg ends.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using DG.Tweening;
    using KoganeUnityLib;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;

    public class EventWarpPipeEx : MonoBehaviour
    {
        /// <summary>
        /// The entry leg adds this distance in world units, but the exit point uses it in _Trans's
        /// local space, so any scale or rotation on _Trans changes the real exit offset.
        /// </summary>
        private const float WarpOffset = 1.5f;
        /// <summary>
        /// The field is hidden in the inspector but still serialized, so the tag can only be
        /// changed through data saved with the scene or prefab.
        /// </summary>
        [SerializeField] [HideInInspector] private string _Tag = "Gimmick";
        [SerializeField] private Transform _Trans;
        [SerializeField] private PipeDir _PipeFrom;
        [SerializeField] private PipeDir _PipeTo;
        [SerializeField] private List<GameObject> _StartAct;
        [SerializeField] private List<GameObject> _CompleteAct;

        private void Start()
        {
            this.OnTriggerEnter2DAsObservable()
                .Where(_ => _Trans != null)
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(x =>
                               {
                                   GameObject go = x.gameObject;
                                   // When the collider belongs to a child named "Sprite", its
                                   // parent is moved instead, so the whole object travels rather
                                   // than only its visual child.
                                   if (x.name == "Sprite")
                                   {
                                       GameObject parent = go.GetParent();
                                       if (parent != null) go = parent;
                                   }

                                   // For example, with _PipeFrom Downward and the object at (2,
                                   // 5), the first leg ends at (2, 3.5).
                                   Vector3 entryPos = go.transform.position;
                                   switch (_PipeFrom)
                                   {
                                       case PipeDir.Upward:
                                           entryPos.y += WarpOffset;
                                           break;
                                       case PipeDir.Downward:
                                           entryPos.y -= WarpOffset;
                                           break;
                                       case PipeDir.Rightward:
                                           entryPos.x += WarpOffset;
                                           break;
                                       case PipeDir.Leftward:
                                           entryPos.x -= WarpOffset;
                                           break;
                                   }

                                   // This leg runs over 1 second, and the start actions fire as it
                                   // begins.
                                   go.transform.DOMove(entryPos, 1)
                                       .SetEase(Ease.Linear)
                                       .OnStart(() =>
                                                {
                                                    _StartAct.ForEach(y =>
                                                                      {
                                                                          y?.SendEvent();
                                                                      });
                                                })
                                       .OnComplete(() =>
                                                   {
                                                       // For example, _PipeTo Upward places the object at
                                                       // _Trans's local (0, -1.5), just below the exit, so
                                                       // the next leg pushes it up and out onto _Trans.
                                                       switch (_PipeTo)
                                                       {
                                                           case PipeDir.Upward:
                                                               go.transform.position =
                                                                   _Trans.TransformPoint(new Vector2(0f, -WarpOffset));
                                                               break;
                                                           case PipeDir.Downward:
                                                               go.transform.position =
                                                                   _Trans.TransformPoint(new Vector2(0f, WarpOffset));
                                                               break;
                                                           case PipeDir.Rightward:
                                                               go.transform.position =
                                                                   _Trans.TransformPoint(new Vector2(-WarpOffset, 0f));
                                                               break;
                                                           case PipeDir.Leftward:
                                                               go.transform.position =
                                                                   _Trans.TransformPoint(new Vector2(WarpOffset, 0f));
                                                               break;
                                                       }

                                                       // The complete actions wait for this second leg, so
                                                       // they fire about two seconds after contact.
                                                       go.transform.DOMove(_Trans.position, 1)
                                                           .SetEase(Ease.Linear)
                                                           .OnComplete(() =>
                                                                       {
                                                                           _CompleteAct.ForEach(y =>
                                                                                                {
                                                                                                    y?.SendEvent();
                                                                                                });
                                                                       });
                                                   });
                               });
        }
    }
}
