/*
 * Inverse tab part, hidden while its tab is selected and shown otherwise; TabController uses its
 * child Button as the tab's click target.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class TabInactive : MonoBehaviour, ITab
    {
        void ITab.Active()
        {
            gameObject.SetActive(false);
        }


        void ITab.Inactive()
        {
            gameObject.SetActive(true);
        }
    }
}
