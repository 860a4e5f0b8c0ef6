/*
 * Holds an Inspector-assigned sprite and audio clip, both readable and replaceable at runtime.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class PrefabCollectionItem : MonoBehaviour
    {
        [SerializeField]
        private Sprite _Sprite;
        [SerializeField]
        private AudioClip _Audio;

        public Sprite Sprite { get => _Sprite; set => _Sprite = value; }
        public AudioClip Audio { get => _Audio; set => _Audio = value; }
    }
}
