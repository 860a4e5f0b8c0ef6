namespace LansaNo.Utility
{
    using UnityEngine;

    /// <summary>
    /// Keeps its object across scene loads.
    /// </summary>
    public class DontDestroy : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
