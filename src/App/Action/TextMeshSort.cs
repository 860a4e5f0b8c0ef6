/*
 * Applies a serialized sorting layer and order to this object's MeshRenderer, as used by a
 * TextMesh; it also runs in edit mode.
 */
namespace LansaNo.App.Action
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class TextMeshSort : MonoBehaviour
    {
        [SerializeField]
        string _SortingLayer = "Default";
        [SerializeField]
        int _OrderInLayer = 0;
         
        void Start()
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = _SortingLayer;
            meshRenderer.sortingOrder = _OrderInLayer;
        }
    }
}
