namespace LansaNo.Utility
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// Switches the UI's input (the scene's EventSystem) off and on again.
    /// </summary>
    public static class EventSystemController
    {
        public static bool IsEnable
        {
            get { return EventSystem.current != null && EventSystem.current.enabled; }
            set
            {
                if (EventSystem.current != null)
                {
                    EventSystem.current.enabled = value;
                }
            }
        }
    }
}
