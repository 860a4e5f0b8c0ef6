namespace LansaNo.App.Gacha
{
    using LansaNo.Core.UI;

    /// <summary>
    /// Shows what a draw gave, opened with the capsule or the list of capsules as its param.
    /// </summary>
    public class GachaResultPopup : UIBase
    {
    }
}
