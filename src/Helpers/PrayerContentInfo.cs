/*
 * Holds a prayer's title, id, title style and color, plus a list of content items. Each item
 * carries plain or formatted text with its own style, font size and color.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PravCalendar.Helpers
{
    public class PrayerContentInfo : ICloneable
    {
        public string Title { get; set; }
        public int Id { get; set; }
        public Style StyleTitle { get; set; }
        public List<PrayerContentItem> lstPrayerContent { get; set; }
        public System.Drawing.Color TextColor { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone and the original share the same
        /// lstPrayerContent list and Style objects. Changing an item in one shows up in the other.
        /// </summary>
        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Holds one block of prayer text, either plain or formatted, with its style, font size and
    /// Xamarin.Forms color.
    /// </summary>
    public class PrayerContentItem
    {
        public string Content { get; set; }
        public FormattedString ContentFormatted { get; set; }
        public Style StyleContent { get; set; }
        public int FontSizeContent { get; set; }
        public Color ColorContent { get; set; }
     }
}
