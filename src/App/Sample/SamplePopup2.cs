namespace LansaNo.App.Sample
{
    using Core.UI;
    using UnityEngine;

    /// <summary>
    /// Popup shown with its background mask turned off.
    /// </summary>
    public class SamplePopup2 : UIBase
    {
        public override bool IsBgMask => false;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
