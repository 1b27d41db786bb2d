/*
 * Keeps bookmarks as one string-to-string dictionary per month, stored in the local application
 * data folder in binary form through SharpSerializer. GetBookmarksByMonth loads a month's
 * dictionary, and SaveBookmarksData overwrites it. GetBookmarkDatesByMonth turns a loaded
 * dictionary into one-day calendar appointments for a chosen year. Loading and saving catch every
 * exception: a failed load yields an empty dictionary, and a failed save does nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Polenter.Serialization;
using Xamarin.Forms;

namespace PravCalendar.Helpers
{
    public class BookmarkManager
    {
        /// <summary>
        /// The full file name is this prefix, then the month number, then ".dat". For example,
        /// month 4 gives "Bookmarks_4.dat".
        /// </summary>
        private const string _bookmarksFileName = "Bookmarks_";

        /// <summary>
        /// Bookmark verilerini döndürür
        /// Key=bookmark tarihi (formatı dd.mm)
        /// </summary>
        /// <param name="m">Ay</param>
        /// <returns>Ayın dictonary listesini döndürür</returns>
        public Dictionary<string, string> GetBookmarksByMonth(int m)
        {
            Dictionary<string, string> dicBookmarksData = new Dictionary<string, string>();
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            try
            {
                // If the month has no file, the empty dictionary created above is returned.
                if (File.Exists(Path.Combine(folderPath, _bookmarksFileName + m.ToString() + ".dat")))
                {
                    using (FileStream fs = File.OpenRead(Path.Combine(folderPath, _bookmarksFileName + m.ToString() + ".dat")))
                    {
                        // Any failure while opening, deserializing or casting to
                        // Dictionary<string, string> falls through to the catch block, which
                        // replaces the result with an empty dictionary.
                        dicBookmarksData = (Dictionary<string, string>)new SharpSerializer(true).Deserialize(fs);
                    }
                }
            }
            catch
            {
                dicBookmarksData = new Dictionary<string, string>();
            }

            return dicBookmarksData;
        }

        /// <summary>
        /// Bookmarlardaki tarihleri almak için kullanılır.
        /// </summary>
        /// <param name="dicBookmarksData">Bookmark listesi (Key=bookmark tarihi)</param>
        /// <param name="m">Ay</param>
        /// <param name="y">Yıl</param>
        public ObservableCollection<DateEventInfo> GetBookmarkDatesByMonth(Dictionary<string, string> dicBookmarksData, int m, int y, bool isAllDay)
        {
            ObservableCollection<DateEventInfo> lstBookmarkDates = new ObservableCollection<DateEventInfo>();
            // Null or empty input returns null, not an empty collection, so callers must check for
            // null.
            if (dicBookmarksData == null || (dicBookmarksData!=null && dicBookmarksData.Count == 0))
            {
                return null;
            }
            foreach (var item in dicBookmarksData)
            {
                string Tarih = item.Key;
                // A key without a year gets the requested one appended. For example, "13.04" with
                // y = 2019 becomes "13.04.2019".
                if (Tarih.Length == 5) // 13.04 -> 13.04.2019
                {
                    Tarih += "." + y.ToString();
                }
                // This is a substring test, so any key containing the year text anywhere matches,
                // and keys for other years are skipped.
                if (Tarih.IndexOf(y.ToString()) != -1) // Aranan yıl var mı?
                {
                    // The split gives [day, month, year]. These are reassembled as "2019-04-13"
                    // for Convert.ToDateTime, so the start and end fall on the same day.
                    string[] DiziTarih = Tarih.Split('.');

                    lstBookmarkDates.Add(new DateEventInfo
                    {
                        StartDate = Convert.ToDateTime(DiziTarih[2] + '-' + DiziTarih[1] + '-' + DiziTarih[0]),
                        EndDate = Convert.ToDateTime(DiziTarih[2] + '-' + DiziTarih[1] + '-' + DiziTarih[0]),
                        Color = Color.SeaGreen,
                        IsAllDay = isAllDay,
                        IsEventAllDay = true
                    });
                }
            }
            return lstBookmarkDates;
        }

        public void SaveBookmarksData(Dictionary<string, string> dicBookmarksData, int m)
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            try
            {
                SharpSerializer serialize = new SharpSerializer(true);
                string FilePath = Path.Combine(folderPath, _bookmarksFileName + m.ToString() + ".dat");
                // File.OpenWrite does not truncate an existing file. Deleting it first stops a
                // shorter new payload from leaving old trailing bytes behind.
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }              

                using (FileStream fs = File.OpenWrite(FilePath))
                {
                    serialize.Serialize(dicBookmarksData, fs);
                }
            }
            catch
            {
            }
        }
    }
}
