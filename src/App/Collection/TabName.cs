/*
 * A marker with no members; TabController uses its object's name as the tab key.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class TabName : MonoBehaviour
    {
    }
}
