// Replacement of the KoganeUnityLib extension library: only the extension methods the game calls.
using System;
using System.Collections.Generic;

namespace KoganeUnityLib
{
    public static class IEnumerableExtensions
    {
        /// <summary>Calls the action with each element and its index.</summary>
        public static void ForEach<T>(this IEnumerable<T> self, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in self) action(item, index++);
        }

        public static void ForEach<T>(this IEnumerable<T> self, Action<T> action)
        {
            foreach (var item in self) action(item);
        }
    }
}

namespace KoganeUnityLib
{
    using UnityEngine;

    public static class ComponentExtensions
    {
        public static void SetParent(this GameObject self, Component parent) => self.transform.SetParent(parent.transform);
        public static void SetParent(this Component self, GameObject parent) => self.transform.SetParent(parent.transform);
        public static void SetLocalPositionX(this Transform self, float x) => self.localPosition = new Vector3(x, self.localPosition.y, self.localPosition.z);
        public static void SetLocalScale(this Component self, float x, float y) => self.transform.localScale = new Vector3(x, y, self.transform.localScale.z);
        public static void SetEulerAngleZ(this Transform self, float z) => self.eulerAngles = new Vector3(self.eulerAngles.x, self.eulerAngles.y, z);
    }

    public static class FloatExtensions
    {
        /// <summary>Equal within float precision.</summary>
        public static bool SafeEquals(this float self, float other) => Mathf.Approximately(self, other);
    }
}
