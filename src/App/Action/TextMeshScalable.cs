/*
 * Scales a TextMesh's transform so that its apparent size depends on FontScale rather than
 * fontSize, recalculating only when FontScale changes.
 */
namespace LansaNo.App.Action
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class TextMeshScalable : MonoBehaviour
    {
        [SerializeField, Range(0f, 6f)]
        float _FontScale = 1f;
        /// <summary>
        /// Starts at 0, so the first Update applies any non-zero scale.
        /// </summary>
        float _PreSize;
        TextMesh _TextMesh;
        public float FontScale 
        {
            get => _FontScale; 
            set => _FontScale = value; 
        }

        void Update()
        {
            if (_PreSize != _FontScale)
            {
                _PreSize = _FontScale;
                _TextMesh = _TextMesh ?? GetComponent<TextMesh>();
                if (_TextMesh == null)
                {
                    return;
                }

                Vector3 scale = new Vector3(1f, 1f, 1f) * _FontScale;
                var size = _TextMesh.fontSize;
                // A font size of 0 is treated as 12.
                size = (size == 0) ? 12 : size;
                // Only an outermost scalable sets its scale; nested ones inherit it through the
                // parent transform.
                if (transform.parent?.GetComponent<TextMeshScalable>() == null)
                {
                    // With FontScale 1 and fontSize 64, the scale is 12.8/64 = 0.2 on every axis.
                    var changed = 12.8f / size;
                    transform.localScale = scale * changed;
                }
            }
        }
    }
}
