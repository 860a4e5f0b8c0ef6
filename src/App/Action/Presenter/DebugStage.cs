/*
 * A MonoBehaviour that only holds a serialized Text reference, and its Start method is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using LansaNo.Core;

/// <summary>
/// デバッグステージ
/// </summary>
namespace LansaNo.App.Action.Presenter
{
    public class DebugStage : MonoBehaviour
    {
        [SerializeField] private Text _Text;

        void Start()
        {
        }
    }
}
