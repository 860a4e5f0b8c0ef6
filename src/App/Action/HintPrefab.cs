/*
 * Holds a serialized list of sprites for a hint.
 */
namespace LansaNo.App.Action
{
    using System.Collections.Generic;
    using UnityEngine;

    public class HintPrefab : MonoBehaviour
    {
        public List<Sprite> Sprite = new List<Sprite>();
    }
}
