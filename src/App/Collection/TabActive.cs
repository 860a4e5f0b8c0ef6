/*
 * A tab part that shows its object when its tab is selected and hides it otherwise.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class TabActive : MonoBehaviour, ITab
    {
        void ITab.Active()
        {
            gameObject.SetActive(true);
        }


        void ITab.Inactive()
        {
            gameObject.SetActive(false);
        }
    }
}
