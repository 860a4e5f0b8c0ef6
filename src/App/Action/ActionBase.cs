namespace LansaNo.App.Action
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// A component that can run an action after a delay.
    /// </summary>
    public class ActionBase : MonoBehaviour
    {
        /// <summary>Runs the action after sec seconds of game time, unless this object is switched off or destroyed first.</summary>
        protected void DelayAction(float sec, System.Action action)
        {
            StartCoroutine(Delay(sec, action));
        }

        IEnumerator Delay(float sec, System.Action action)
        {
            yield return new WaitForSeconds(sec);
            action();
        }
    }
}
