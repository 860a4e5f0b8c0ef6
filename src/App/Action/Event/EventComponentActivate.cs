/*
 * Enables or disables, according to _Value, a component chosen by type name on each listed
 * GameObject.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventComponentActivate : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private string _ClassName = string.Empty;
        [SerializeField]
        private bool _Value;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.ForEach(x =>
            {
                // First tries a component with that name on the object itself. The Unity null
                // check after the pattern match also rejects destroyed components.
                if (x.GetComponent(_ClassName) is Behaviour behaviour && behaviour != null)
                {
                    behaviour.enabled = _Value;
                }
                else
                {
                    // Otherwise the name is resolved first as a UnityEngine type and then as a
                    // type in the Gimmick namespace. Every matching component in the object and
                    // its children is then toggled.
                    System.Type type = System.Type.GetType($"UnityEngine.{_ClassName}, UnityEngine") ?? System.Type.GetType($"LansaNo.App.Action.Gimmick.{_ClassName}");
                    x.GetComponentsInChildren(type)
                        .ToList()
                        .ForEach(y =>
                        {
                            // Components that are not Behaviours, such as Renderers, have no
                            // Behaviour.enabled and are skipped.
                            if (y is Behaviour childBehaviour && childBehaviour != null)
                            {
                                childBehaviour.enabled = _Value;
                            }
                        });
                }
            });
        }
    }
}
