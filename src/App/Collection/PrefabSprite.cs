/*
 * Exposes an Inspector-assigned sprite array; callers get the same array, not a copy.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class PrefabSprite : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] _Sprites;

        public Sprite[] Sprites => _Sprites;
    }
}
