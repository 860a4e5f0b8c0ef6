namespace LansaNo.App.Collection
{
    using UnityEngine;

    /// <summary>
    /// Shares a prize of the collection through the device's social posting page.
    /// </summary>
    public class Share : MonoBehaviour
    {
        const string Url = "https://twitter.com/intent/tweet?text=";

        [SerializeField] string _TextGot = "";
        [SerializeField] string _TextNotGot = "";

        /// <summary>Posts the text for a prize got or wished for; the image stays on the device.</summary>
        public void Goods(Sprite sprite, bool isGot)
        {
            Application.OpenURL(Url + System.Uri.EscapeDataString(isGot ? _TextGot : _TextNotGot));
        }
    }
}
