namespace LansaNo.Utility
{
    using UnityEngine;

    /// <summary>Where a RectTransform is anchored in its parent.</summary>
    public enum AnchorPresets
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public static class RectTransformExtensions
    {
        /// <summary>Sets both anchors to the preset's point of the parent.</summary>
        public static void SetAnchor(this RectTransform self, AnchorPresets preset)
        {
            var index = (int)preset;
            var anchor = new Vector2(index % 3 * 0.5f, 1f - index / 3 * 0.5f);
            self.anchorMin = anchor;
            self.anchorMax = anchor;
        }
    }
}
