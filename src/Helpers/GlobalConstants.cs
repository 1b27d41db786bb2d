namespace PravCalendar.Helpers
{
    /// <summary>
    /// Values of the stored settings.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// "CurrentTheme": light, dark, sepia.
        /// </summary>
        public enum AppThemes
        {
            Light = 1,
            Dark = 2,
            Brown = 3
        }

        /// <summary>
        /// "TextBackgroundTheme" of the text pages.
        /// </summary>
        public enum TextBackgroundThemes
        {
            Standard = 1,
            White = 2,
            Black = 3
        }

        /// <summary>
        /// "TextFontSizeTheme": 1 "Стандартный", 2 "Средний", 3 "Крупный". Small is never stored.
        /// </summary>
        public enum TextFontSettings
        {
            Normal = 1,
            Medium = 2,
            Large = 3,
            Small = 4
        }
    }
}
