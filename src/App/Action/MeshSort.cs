namespace LansaNo.App.Action
{
    using UnityEngine;

    /// <summary>
    /// Applies the sorting layer and order once at start. Because it runs in edit mode, the result
    /// also shows in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class MeshSort : MonoBehaviour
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
