/*
 * A MonoBehaviour whose Start does nothing, so adding it has no runtime effect.
 */
using UnityEngine;

namespace LansaNo.App.Timeline
{
    public class RecordTransformHierarchy : MonoBehaviour
    {
        private void Start()
        {
        }
    }
}
