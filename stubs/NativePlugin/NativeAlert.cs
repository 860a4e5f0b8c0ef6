// Stand-in for the native half of the game's device plug-in (iOS/Android): the alert dialog it
// shows stays up until the player answers it (a test's or the host's call), and the answer
// comes back as the plug-in's UnitySendMessage does: "0" for decide, "1" for cancel.
using UnityEngine;

public static class NativeAlert
{
    static string _object, _method;

    /// <summary>The title, message, cancel and decide texts of the alert on screen; null when none.</summary>
    public static string[] Shown { get; private set; }

    public static void Show(string title, string message, string cancel, string decide, string objectName, string method)
    {
        Shown = new[] { title, message, cancel, decide };
        _object = objectName;
        _method = method;
    }

    /// <summary>The player presses decide or cancel; the alert closes and the answer is sent.</summary>
    public static void Answer(bool decide)
    {
        if (Shown == null) return;
        Shown = null;
        GameObject.Find(_object)?.SendMessage(_method, decide ? "0" : "1");
    }
}
