/*
 * Extension helpers for GameObjects: sending an IReceiveMessage event to an object or, failing
 * that, to its direct children, and checking how close the player is.
 */
namespace LansaNo.App.Action
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public static class GameObjectExtension
    {
        /// <summary>
        /// Does nothing for null. Otherwise it activates the target and calls OnReceive on its
        /// IReceiveMessage handler.
        /// </summary>
        public static void SendEvent(this GameObject go)
        {
            if (go == null)
            {
                return;
            }

            go?.SetActive(true); //windowsがenableになっていないっぽいので
            // 渡されてたオブジェクトが直接コードを受け取るなら OK
            if (ExecuteEvents.Execute<IReceiveMessage>(go, null, (target, ev) => target.OnReceive()))
            {
                return;
            }

            /// 子供が受け取るのが普通は
            int i = 0;
            // Only direct children are activated and notified; grandchildren are not reached.
            while (i < go.transform.childCount)
            {
                go?.transform.GetChild(i).gameObject.SetActive(true);
                ExecuteEvents.Execute<IReceiveMessage>(go.transform.GetChild(i).gameObject, null, (target, ev) => target.OnReceive());
                i++;
            }
        }

        /// <summary>
        /// Uses the first object tagged Player. Distance is measured in 2D, so z is ignored.
        /// Returns false when no player exists.
        /// </summary>
        public static bool IsPlayerDistance(this GameObject go, float distance = 6.0f)
        { 
            var player = GameObject.FindWithTag("Player");
            if (player && Vector2.Distance(go.transform.position, player.transform.position) <= distance)
            {
                return true;
            }

            return false;
        }
    }
}
