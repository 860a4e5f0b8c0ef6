namespace LansaNo.Core
{
    using UnityEngine;

    /// <summary>
    /// Base of the managers. Instance is the live object of T (or of a subclass of T), or null: it
    /// never creates one. Subclasses check Instance != this in their own Awake.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _Instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so it is looked up again.
                if (_Instance == null)
                {
                    _Instance = FindObjectOfType<T>();
                }
                return _Instance;
            }
        }
    }
}
