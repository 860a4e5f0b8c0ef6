/*
 * Hides its own GameObject at startup, either in Awake or in Start as _IsAwake picks. With Start,
 * the object's Awake and OnEnable calls still run before it is hidden.
 */
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickDefaultDisable : MonoBehaviour
    {
        [SerializeField] private bool _IsAwake = default;

        private void Awake()
        {
            if (_IsAwake)
            {
                gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            if (!_IsAwake)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
