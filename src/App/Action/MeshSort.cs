/*
 * Applies a serialized sorting layer and order to the MeshRenderer, so the mesh is layered like
 * sprites; it also runs in edit mode.
 */
namespace LansaNo.App.Action
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class MeshSort : MonoBehaviour
    {
        [SerializeField]
        string _SortingLayer = "Default";
        [SerializeField]
        int _OrderInLayer = 0;
         
        /// <summary>
        /// This is applied only in Start, so later changes to the fields take effect on the next
        /// Start.
        /// </summary>
        void Start()
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = _SortingLayer;
            meshRenderer.sortingOrder = _OrderInLayer;
        }
    }
}
