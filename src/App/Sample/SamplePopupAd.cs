namespace LansaNo.App.Sample
{
    using Core.UI;
    using UnityEngine;

    /// <summary>
    /// Ad popup that opens and closes instantly (AnimSec 0) with no background mask.
    /// </summary>
    public class SamplePopupAd : UIBase
    {
        protected override float AnimSec => 0f;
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
