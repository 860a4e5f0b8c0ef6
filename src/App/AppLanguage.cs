/*
 * Gives the device's system language, read from Unity's Application.systemLanguage on each access.
 */
using UnityEngine;

namespace LansaNo.App
{
    public static class AppLanguage
    {
        #region プロパティ
        public static SystemLanguage Language
        {
            get { return Application.systemLanguage;}
        }
        #endregion
    }
}
