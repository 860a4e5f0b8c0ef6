/*
 * Small helpers for finding objects by name, reaching components, switching children on and off,
 * and changing one axis of a position or one channel of a colour. Lookups that walk the hierarchy
 * recurse through Transform's enumeration of direct children. Setters for a single axis or the
 * alpha read the current struct, change one part and write it back, because position,
 * anchoredPosition and color return copies.
 */
namespace LansaNo
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The game's extension methods on engine objects and lists, in the root namespace so that
    /// every file reaches them.
    /// </summary>
    public static class Extensions
    {
        /// <summary>The descendant of that name, at any depth, or null.</summary>
        public static GameObject FindEx(this GameObject self, string name)
        {
            // Searches depth first: a child and all its descendants are checked before the next
            // sibling, so the first match in that order wins, and the object itself is never
            // compared.
            foreach (Transform child in self.transform)
            {
                var found = child.name == name ? child.gameObject : child.gameObject.FindEx(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Same as FindEx: null when there is none.</summary>
        public static GameObject FindObject(this GameObject self, string name)
        {
            return self.FindEx(name);
        }

        public static Text GetText(this GameObject self)
        {
            return self.GetComponent<Text>();
        }

        public static Text GetChildText(this GameObject self)
        {
            // The true argument includes inactive children; the object itself is also searched
            // before its children.
            return self.GetComponentInChildren<Text>(true);
        }

        public static Image GetImage(this GameObject self)
        {
            return self.GetComponent<Image>();
        }

        public static bool HasComponent<T>(this GameObject self)
        {
            return self.GetComponent<T>() != null;
        }

        /// <summary>Switches every direct child on or off.</summary>
        public static void SetActiveChild(this GameObject self, bool value)
        {
            // Only direct children change; grandchildren keep their own active flag.
            foreach (Transform child in self.transform)
            {
                child.gameObject.SetActive(value);
            }
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> self)
        {
            // Null counts as empty, and Any stops after the first element, so a lazy sequence is
            // not fully enumerated.
            return self == null || !self.Any();
        }

        public static void SetActive(this Component self, bool value)
        {
            self.gameObject.SetActive(value);
        }

        public static void SetPositionX(this Transform self, float x)
        {
            // This works on the world-space position; SetLocalPositionY below works in the
            // parent's space instead.
            self.position = new Vector3(x, self.position.y, self.position.z);
        }

        public static void SetPositionY(this Transform self, float y)
        {
            self.position = new Vector3(self.position.x, y, self.position.z);
        }

        public static void SetLocalPositionY(this Transform self, float y)
        {
            self.localPosition = new Vector3(self.localPosition.x, y, self.localPosition.z);
        }

        public static void SetPositionZ(this Transform self, float z)
        {
            self.position = new Vector3(self.position.x, self.position.y, z);
        }

        public static void SetAnchoredPositionX(this RectTransform self, float x)
        {
            self.anchoredPosition = new Vector2(x, self.anchoredPosition.y);
        }

        public static void SetAnchoredPositionY(this RectTransform self, float y)
        {
            self.anchoredPosition = new Vector2(self.anchoredPosition.x, y);
        }

        public static RectTransform GetRectTransform(this GameObject self)
        {
            return self.GetComponent<RectTransform>();
        }

        public static SpriteRenderer GetSpriteRenderer(this GameObject self)
        {
            return self.GetComponent<SpriteRenderer>();
        }

        public static Button GetButton(this GameObject self)
        {
            return self.GetComponent<Button>();
        }

        public static bool HasComponent<T>(this Component self)
        {
            return self.gameObject.HasComponent<T>();
        }

        public static T AddComponent<T>(this Component self) where T : Component
        {
            return self.gameObject.AddComponent<T>();
        }

        public static void RemoveComponent<T>(this GameObject self) where T : Component
        {
            // Only the first component of T found is removed. Object.Destroy takes effect at the
            // end of the frame, so GetComponent can still return it during this frame.
            Object.Destroy(self.GetComponent<T>());
        }

        public static void RemoveComponent<T>(this Transform self) where T : Component
        {
            self.gameObject.RemoveComponent<T>();
        }

        /// <summary>The components of the children, at any depth, without those of the object itself.</summary>
        public static T[] GetComponentsInChildrenWithoutSelf<T>(this Component self) where T : Component
        {
            // Filtering by gameObject drops every T on the object itself, not just one, and the
            // true argument keeps inactive children in the result.
            return self.GetComponentsInChildren<T>(true).Where(x => x.gameObject != self.gameObject).ToArray();
        }

        public static GameObject GetParent(this GameObject self)
        {
            // A root object has no parent, so this gives null.
            return self.transform.parent?.gameObject;
        }

        /// <summary>Puts the object and all its children on the layer.</summary>
        public static void SetLayer(this GameObject self, int layer)
        {
            // Every descendant at any depth gets the same layer, whatever layer it had.
            self.layer = layer;
            foreach (Transform child in self.transform)
            {
                child.gameObject.SetLayer(layer);
            }
        }

        public static void AddLocalPositionY(this Transform self, float y)
        {
            self.localPosition += new Vector3(0, y, 0);
        }

        public static void SetColorA(this SpriteRenderer self, float a)
        {
            // Colour is a struct, so the copy is changed and assigned back; setting self.color.a
            // directly would not compile.
            var color = self.color;
            color.a = a;
            self.color = color;
        }
    }
}
