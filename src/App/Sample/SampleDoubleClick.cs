/*
 * Logs the double-click down and up events from touch components on the same object, if those
 * components are present.
 */
using UnityEngine;

namespace LansaNo.App.Sample
{
    using Touch;
    using UniRx;

    public class SampleDoubleClick : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            var down = GetComponent<IObservableDoubleClickDown>();
            // Each component is optional; a missing one only means that event is not logged.
            if (down != null)
            {
                down.OnDoubleClickDown().Subscribe(pos =>
                                                  {
                                                      Debug.Log("OnDoubleClickDown");
                                                  });
            }

            var up = GetComponent<IObservableDoubleClickUp>();
            // With no up-event component, the down subscription above still stays active.
            if (up == null) return;

            up.OnDoubleClickUp().Subscribe(pos =>
                                           {
                                               Debug.Log("OnDoubleClickUp");
                                           });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
