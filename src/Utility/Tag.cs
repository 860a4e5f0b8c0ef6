namespace LansaNo.Utility
{
    /// <summary>
    /// Markup tags in the game's texts.
    /// </summary>
    public static class Tag
    {
        public static class Info
        {
            /// <summary>
            /// Text between two dot tags gets a row of dots under it; the closing tag is End with
            /// "/" after its first character.
            /// </summary>
            public static class Dot
            {
                public const string Start = "<dot>";
                public const string End = "<dot>";
            }
        }
    }
}
