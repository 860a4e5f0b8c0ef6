namespace LansaNo.App.Action
{
    using UnityEngine;

    /// <summary>
    /// Same as MeshSort; a TextMesh draws through its MeshRenderer.
    /// </summary>
    [ExecuteInEditMode]
    public class TextMeshSort : MonoBehaviour
    {
        [SerializeField]
        string _SortingLayer = "Default";
        [SerializeField]
        int _OrderInLayer = 0;
         
        void Start()
        {
            MeshRenderer lineObj = GetComponent<MeshRenderer>();
            lineObj.sortingLayerName = _SortingLayer;
            lineObj.sortingOrder = _OrderInLayer;
        }
    }
}
