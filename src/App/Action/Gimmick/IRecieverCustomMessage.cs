namespace LansaNo.App.Action.Gimmick
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// A message an enemy takes from the stage beside IReceiveMessage: isStar true shows its star and
    /// makes it harmless, false turns it back.
    /// </summary>
    public interface IRecieverCustomMessage : IEventSystemHandler
    {
        void OnReceiveCustom(bool isStar);
    }
}
