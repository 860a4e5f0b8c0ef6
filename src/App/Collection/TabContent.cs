/*
 * Shows on select like TabActive; TabController pairs these content panels with tabs by object
 * name.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class TabContent : MonoBehaviour, ITab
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
