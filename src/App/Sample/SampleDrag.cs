/*
 * Makes a sprite draggable through optional touch components on the same object. Drag start
 * records where the pointer grabbed the sprite. Each drag event moves the sprite, takes it out of
 * raycasts and draws it one order higher. Drag end restores the layer and sorting order one frame
 * later. Touch down and up are only logged.
 */
using UnityEngine;

namespace LansaNo.App.Sample
{
    using Core;
    using Touch;
    using UniRx;

    public class SampleDrag : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            var render     = gameObject.GetSpriteRenderer();
            // The starting layer and sorting order are saved so that drag end can put them back.
            var layerDef   = gameObject.layer;
            var layerIgnore = LayerMask.NameToLayer("Ignore Raycast");
            var sorting    = render.sortingOrder;

            var offset = Vector3.zero;

            var start = GetComponent<IObservableDragStart>();
            if (start != null)
            {
                start.OnDragStart()
                    .Subscribe(pos =>
                               {
                                   // The offset keeps the grabbed point under the pointer; for
                                   // example, a press at (3, 2) on a sprite at (2, 2) gives an
                                   // offset of (1, 0).
                                   offset = pos - this.transform.position;
                               });
            }

            var drag = GetComponent<IObservableDrag>();
            if (drag != null)
            {
                drag.OnDrag()
                    .Subscribe(pos =>
                               {
                                   // With that offset, moving the pointer to (5, 4) places the
                                   // sprite at (4, 4).
                                   this.transform.position = pos - offset;
                                   // While dragging, the sprite is on the Ignore Raycast layer and
                                   // drawn one order above its saved value.
                                   this.gameObject.layer = layerIgnore;
                                   render.sortingOrder = sorting + 1;
                               });
            }

            var end = GetComponent<IObservableDragEnd>();
            if (end != null)
            {
                end.OnDragEnd()
                    .Subscribe(pos =>
                               {
                                   Debug.Log("OnDragEnd " + this.gameObject.name);
                                   // The restore waits for the next frame, so the sprite stays out
                                   // of raycasts for the rest of the frame in which the drag ends.
                                   Observable.NextFrame()
                                       .Subscribe(_ =>
                                       {
                                           this.gameObject.layer = layerDef;
                                           render.sortingOrder = sorting;
                                       });
                               });
            }

            var tdown = GetComponent<IObservableTouchDown>();
            if (tdown != null)
            {
                tdown.OnTouchDown().Subscribe(pos => { Debug.Log("OnTouchDown " + this.gameObject.name); });
            }

            var tup = GetComponent<IObservableTouchUp>();
            if (tup == null) return;

            tup.OnTouchUp().Subscribe(pos => { Debug.Log("OnTouchUp " + this.gameObject.name); });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
