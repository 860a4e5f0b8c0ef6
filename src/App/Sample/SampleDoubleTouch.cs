/*
 * Logs the double-touch down and up events from touch components on the same object, if those
 * components are present.
 */
using UnityEngine;

namespace LansaNo.App.Sample
{
    using Touch;
    using UniRx;

    public class SampleDoubleTouch : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            var down = GetComponent<IObservableDoubleTouchDown>();
            // Each component is optional; a missing one only means that event is not logged.
            if (down != null)
            {
                down.OnDoubleTouchDown().Subscribe(pos =>
                                                  {
                                                      Debug.Log("OnDoubleTouchDown");
                                                  });
            }

            var up = GetComponent<IObservableDoubleTouchUp>();
            // With no up-event component, the down subscription above still stays active.
            if (up == null) return;

            up.OnDoubleTouchUp().Subscribe(pos =>
                                           {
                                               Debug.Log("OnDoubleTouchUp");
                                           });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
