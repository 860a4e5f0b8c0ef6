namespace LansaNo.App.Action
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// An object that reacts when an event is sent to it (GameObjectExtension.SendEvent).
    /// </summary>
    public interface IReceiveMessage : IEventSystemHandler
    {
        void OnReceive();
    }
}
