/*
 * Loads calendar, reading, troparion, icon, prayer and psalm data from resources embedded in the
 * assembly that holds MainPage, and turns it into model objects, date lookups and Xamarin.Forms
 * formatted text. Every resource name is built as GetResourceName() plus a folder-like part and a
 * file name, so resNativeName must be set before the first load if the default prefix does not
 * fit. Per-year XML files (db, db2, db4) are reparsed on each call and filtered with LINQ on
 * string attribute values; binary .dat files are read with SharpSerializer, and only the holiday
 * table is cached, in AllHolidays. GetHolidayDetails combines a day's XML record with that cached
 * table, while the theme, font and color helpers read persisted settings and application resources
 * to style text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Xamarin.Forms;
using System.Reflection;
using System.Linq;
using Polenter.Serialization;

namespace PravCalendar.Helpers
{
    /// <summary>
    /// Apart from the static fields below, every method works only on its arguments and the
    /// embedded resources; GetHolidayDetails depends on AllHolidays but fills it itself through
    /// ReadAllHolidays.
    /// </summary>
    public static class AppHelper
    {
        /// <summary>
        /// Holiday table keyed by holiday id, filled once by ReadAllHolidays. As used in
        /// GetHolidayDetails, element 0 of each list is the holiday's text and element 1 is an icon
        /// id stored as a string and parsed with Convert.ToInt32.
        /// </summary>
        public static Dictionary<int, List<string>> AllHolidays;
        /// <summary>
        /// Resource name prefix override. Callers append the next name part directly, so a value
        /// without a trailing dot yields names such as "Xdb.2024.xml" rather than "X.db.2024.xml".
        /// </summary>
        public static string resNativeName;
        public static bool isThemeChanged = false;

        public static string GetResourceName()
        {
            // Both null and "" select the default prefix, so clearing the field either way
            // restores it.
            if (resNativeName != null && resNativeName != "")
            {
                return resNativeName;
            }
            else
            {
                return "PravCalendar.";
            }
        }

        /// <summary>
        /// Whole-month overload: day 0 is the value the three-argument version treats as "every day
        /// of month m".
        /// </summary>
        public static Dictionary<DateTime, DayInfo> GetDaysInfo(int y, int m)
        {
            return GetDaysInfo(y, m, 0);
        }

        /// <summary>
        /// Maps event elements of db.&lt;y&gt;.xml to DayInfo objects keyed by their date at
        /// midnight. Attributes are compared as unpadded decimal strings, so month 3 matches m="3"
        /// but not m="03". A year without an embedded file gives a null stream, which
        /// XDocument.Load rejects; a missing attribute makes .Value throw NullReferenceException;
        /// no match gives an empty dictionary, not null.
        /// </summary>
        public static Dictionary<DateTime, DayInfo> GetDaysInfo(int y, int m, int d)
        {
            Dictionary<DateTime, DayInfo> d_tmp = null;
            XDocument xdoc_y;
            // The using block closes the stream right after parsing; the queries below work on the
            // in-memory XDocument.
            using (Stream stream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db." + y.ToString() + ".xml"))
            {
                xdoc_y = XDocument.Load(stream);
            }

            if (d == 0)
            {
                // holiday must be numeric for Convert.ToInt32, flag "1" becomes true and any other
                // value false, and an empty icon becomes 0, which GetHolidayDetails reads as "use
                // the holiday's default icon". Two events with the same m and d make ToDictionary
                // throw ArgumentException.
                d_tmp = (from ev in xdoc_y.Descendants("event")
                         where ev.Attribute("m").Value == m.ToString()
                         select new
                         {
                             // DateTime(y, m, d) throws ArgumentOutOfRangeException if the data
                             // holds an impossible date such as 30 February.
                             dt = new DateTime(y, Convert.ToInt32(ev.Attribute("m").Value), Convert.ToInt32(ev.Attribute("d").Value)),
                             dt_string = ev.Attribute("date").Value,
                             dtold_string = ev.Attribute("olddate").Value,
                             holiday = ev.Attribute("holiday").Value,
                             flag = ev.Attribute("flag").Value,
                             icon = ev.Attribute("icon").Value,
                             title = ev.Attribute("title").Value,
                             content = ev.Attribute("content").Value,
                             searchfield = ev.Attribute("searchfield").Value,
                             titlegreat = ev.Attribute("titlegreat").Value
                         }).ToDictionary(o => o.dt, o => new DayInfo(
                         o.dt_string, o.dtold_string, Convert.ToInt32(o.holiday), o.flag == "1",
                         (o.icon == "") ? 0 : Convert.ToInt32(o.icon), o.title, o.content, o.searchfield, o.titlegreat));
            }
            else
            {
                // Same projection as the month branch with an extra day filter, so the result
                // holds at most one entry; a repeated date still makes ToDictionary throw.
                d_tmp = (from ev in xdoc_y.Descendants("event")
                         where ev.Attribute("m").Value == m.ToString() && ev.Attribute("d").Value == d.ToString()
                         select new
                         {
                             dt = new DateTime(y, Convert.ToInt32(ev.Attribute("m").Value), Convert.ToInt32(ev.Attribute("d").Value)),
                             dt_string = ev.Attribute("date").Value,
                             dtold_string = ev.Attribute("olddate").Value,
                             holiday = ev.Attribute("holiday").Value,
                             flag = ev.Attribute("flag").Value,
                             icon = ev.Attribute("icon").Value,
                             title = ev.Attribute("title").Value,
                             content = ev.Attribute("content").Value,
                             searchfield = ev.Attribute("searchfield").Value,
                             titlegreat = ev.Attribute("titlegreat").Value
                         }).ToDictionary(o => o.dt, o => new DayInfo(
                         o.dt_string, o.dtold_string, Convert.ToInt32(o.holiday), o.flag == "1",
                         (o.icon == "") ? 0 : Convert.ToInt32(o.icon), o.title, o.content, o.searchfield, o.titlegreat));
            }
            return d_tmp;
        }

        /// <summary>
        /// Deserializes db.holidays.dat into AllHolidays on the first call; later calls return at
        /// once because the null check skips the work. The stored object must really be a
        /// Dictionary&lt;int, List&lt;string&gt;&gt;, or the cast throws InvalidCastException.
        /// </summary>
        public static void ReadAllHolidays()
        {
            if (AllHolidays == null)
            {
                SharpSerializer serializer = new SharpSerializer(binary: true);
                Stream stream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db.holidays.dat");
                AllHolidays = (Dictionary<int, List<string>>)serializer.Deserialize(stream);
            }
        }

        public static Dictionary<int, string> GetSearchData()
        {
            // Deserializes db.holidays_search.dat on every call; unlike ReadAllHolidays nothing is
            // cached, so each call pays the full read.
            SharpSerializer serializer = new SharpSerializer(binary: true);
            Stream stream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
            AppHelper.GetResourceName() + "db.holidays_search.dat");
            return (Dictionary<int, string>)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Builds the detail entry for one date. The DayInfo comes from dicCurrentMonthData when it
        /// already holds dt, which avoids reparsing the year file; otherwise a single-day
        /// GetDaysInfo is loaded. Keys are dates at midnight, so dt must carry no time of day, and
        /// a date with no event throws KeyNotFoundException from the indexer. The returned list
        /// always has exactly one element.
        /// </summary>
        public static List<HolidayInfo> GetHolidayDetails(DateTime dt, Dictionary<DateTime, DayInfo> dicCurrentMonthData)
        {
            List<HolidayInfo> lstHolidays = new List<HolidayInfo>();
            DayInfo objInfo;
            if (dicCurrentMonthData.ContainsKey(dt))
            {
                objInfo = dicCurrentMonthData[dt];
            }
            else
            {
                objInfo = GetDaysInfo(dt.Year, dt.Month, dt.Day)[dt];
            }


            // Must run before the AllHolidays lookup: on the first call it loads the table,
            // afterwards it does nothing. A HolidayId missing from the table throws
            // KeyNotFoundException.
            AppHelper.ReadAllHolidays();
            List<string> lstHolidayDetails = AllHolidays[objInfo.HolidayId];
            
            // A day-specific icon wins and IconId 0 falls back to the holiday default in element
            // 1. Example: IconId 0 with element 1 "57" gives 57, while IconId 12 gives 12 whatever
            // element 1 holds.
            int iconId = (objInfo.IconId == 0 ? Convert.ToInt32(lstHolidayDetails[1]) : objInfo.IconId);
            
            
            // Title joins the date string, the old-style date with the "ст.ст." marker and the day
            // title, e.g. "D1 (D2 ст.ст.) T". IconHolidayId always holds the holiday default, even
            // when IconId came from the day.
            HolidayInfo objHolidayInfo = new HolidayInfo
            {
                Title = objInfo.DateString + " (" + objInfo.OldDateString + " ст.ст.) " + objInfo.Title,
                TitleContent = objInfo.Content,
                Content = lstHolidayDetails[0],
                IconId = iconId,
                IconHolidayId = Convert.ToInt32(lstHolidayDetails[1])
            };
            lstHolidays.Add(objHolidayInfo);
            return lstHolidays;
        }

        /// <summary>
        /// Reparses db.icons.xml on each call and returns the first icon whose id attribute equals
        /// id as a decimal string; path becomes Url and book becomes BookTitle. No match makes
        /// ToList()[0] throw ArgumentOutOfRangeException.
        /// </summary>
        public static IconInfo GetIconInfoById(int id)
        {
            return (from i in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db.icons.xml")).Descendants("icon")
                    where i.Attribute("id").Value == id.ToString()
                    select new IconInfo
                    {
                        Title = i.Attribute("title").Value,
                        Url = i.Attribute("path").Value,
                        BookTitle = i.Attribute("book").Value
                    }).ToList()[0];
        }

        /// <summary>
        /// Lists every icon element in file order, using the book attribute as Title and copying
        /// the theme's TextColor onto each entry; objTheme must not be null.
        /// </summary>
        public static List<IconBookInfo> GetAllIcons(ThemeInfo objTheme)
        {
            return (from i in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db.icons.xml")).Descendants("icon")
                    select new IconBookInfo
                    {
                        Title = i.Attribute("book").Value,
                        Id = Convert.ToInt32(i.Attribute("id").Value),
                        TextColor = objTheme.TextColor
                    }).ToList();
        }

        /// <summary>
        /// Reads db2.&lt;year&gt;.xml and takes the i attribute of the first dt element for the
        /// given day and month; First() throws InvalidOperationException when the date is absent.
        /// </summary>
        public static List<ReadingInfo> GetReadingsInfoByDate(int year, int month, int day)
        {
            List<ReadingInfo> lstReadings = new List<ReadingInfo>();
            XDocument xdoc_y = XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db2." + year.ToString() + ".xml"));
            string sReadings = (from i in xdoc_y.Descendants("dt")
                                where i.Attribute("d").Value == day.ToString() && i.Attribute("m").Value == month.ToString()
                                select i.Attribute("i").Value).First();

            // The attribute packs readings separated by '~', each holding three '|'-separated
            // fields: title, second title and file name. Example: "A|B|f1~C|D|f2" yields two
            // ReadingInfo objects, (A, B, f1) and (C, D, f2). A segment with fewer than three
            // fields throws IndexOutOfRangeException, and extra fields are ignored.
            foreach (string reading in sReadings.Split('~'))
            {
                string[] readingArray = reading.Split('|');
                ReadingInfo rInfo = new ReadingInfo();
                rInfo.Title = readingArray[0];
                rInfo.Title2 = readingArray[1];
                rInfo.FileName = readingArray[2];
                lstReadings.Add(rInfo);
            }
            return lstReadings;
        }

        /// <summary>
        /// Returns the raw f attribute of the first dt element matching the date in
        /// db4.&lt;year&gt;.xml, with the same First() failure on a missing date as
        /// GetReadingsInfoByDate.
        /// </summary>
        public static string GetTroparInfoByDate(int year, int month, int day)
        {
            XDocument xdoc_y = XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db4." + year.ToString() + ".xml"));
            string sTroparHash = (from t in xdoc_y.Descendants("dt")
                                  where t.Attribute("d").Value == day.ToString() && t.Attribute("m").Value == month.ToString()
                                  select t.Attribute("f").Value).First();
            return sTroparHash;
        }

        /// <summary>
        /// Selects, in document order, events whose flag attribute is "1", the same test
        /// GetDaysInfo uses for DayInfo's boolean flag. HolidayDate is the short form from
        /// FormatDateString, so 7 January gives "7 янв " with a trailing space, and FullDate is
        /// unpadded "yyyy-M-d", so the same day in 2024 gives "2024-1-7".
        /// </summary>
        public static List<GreatHolidayInfo> GetGreatHolidaysByYear(int year)
        {
            XDocument xdoc_y = XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db." + year.ToString() + ".xml"));
            return (from gh in xdoc_y.Descendants("event")
                    where gh.Attribute("flag").Value == "1"
                    select new GreatHolidayInfo
                    {
                        HolidayDate = FormatDateString(
                            new DateTime(year, Convert.ToInt32(gh.Attribute("m").Value),
                            Convert.ToInt32(gh.Attribute("d").Value))),
                        Title = gh.Attribute("titlegreat").Value,
                        FullDate = new DateTime(year, Convert.ToInt32(gh.Attribute("m").Value),
                            Convert.ToInt32(gh.Attribute("d").Value)).ToString("yyyy-M-d")
                    }).ToList();
        }

        /// <summary>
        /// Finds events by substring of content or title and keys their dates by
        /// GetSystemNameByTitle. Keys missing from a year's file are simply absent, so callers must
        /// check ContainsKey; two events mapping to the same key, including two unmapped ones
        /// sharing "", make ToDictionary throw ArgumentException.
        /// </summary>
        public static Dictionary<string, DateTime> GetPostsByYear(int year)
        {
            return (from p in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db." + year.ToString() + ".xml")).Descendants("event")
                    where p.Attribute("content").Value.Contains("Начало Великого поста") ||
                    p.Attribute("title").Value.Contains("Великая Суббота, Схождение во ад") ||
                    p.Attribute("content").Value.Contains("Начало Петрова поста")
                    select new
                    {
                        PostDate = new DateTime(year, Convert.ToInt32(p.Attribute("m").Value),
                            Convert.ToInt32(p.Attribute("d").Value)),
                        Title = (p.Attribute("title").Value.Contains("Великая Суббота, Схождение во ад")) ? "Окончание Великого поста" :
                                p.Attribute("content").Value
                    }).ToDictionary(o => GetSystemNameByTitle(o.Title), o => o.PostDate);
        }

        /// <summary>
        /// Collects memorial Saturday dates from the year file as Memory1 to Memory6, then adds
        /// Memory7 computed by GetDimitryMemoryDay instead of read from data.
        /// </summary>
        public static Dictionary<string, DateTime> GetMemoryDatesByYear(int year)
        {
            // Keys come from GetMemorySystemNameByTitle; each matched event must map to a distinct
            // key, or ToDictionary throws on the duplicate.
            Dictionary<string, DateTime> dicMemoryDates = (from p in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db." + year.ToString() + ".xml")).Descendants("event")
                    where p.Attribute("title").Value.Contains("Вселенская родительская") ||
                           p.Attribute("content").Value.Contains("Великий пост. Суббота Родительская.") ||
                           p.Attribute("title").Value.Contains("Радоница, поминовение усопших") ||
                           p.Attribute("title").Value.Contains("Троицкая родительская суббота")
                    select new
                    {
                        // Events matched through the content test get "Суббота Родительская."
                        // prepended to their title, because GetMemorySystemNameByTitle needs that
                        // marker together with the week text in the title to choose Memory2,
                        // Memory3 or Memory4. Example: a content-matched event whose title
                        // contains "3-я седмица Великого поста" becomes Memory3.
                        PostDate = new DateTime(year, Convert.ToInt32(p.Attribute("m").Value),
                            Convert.ToInt32(p.Attribute("d").Value)),
                        Title = (p.Attribute("content").Value.Contains("Великий пост. Суббота Родительская.")) ? ("Суббота Родительская." + p.Attribute("title").Value) : 
                                p.Attribute("title").Value
                    }).ToDictionary(o => GetMemorySystemNameByTitle(o.Title), o => o.PostDate);
            // The name mapper never returns "Memory7", so this Add cannot collide with a key
            // produced by the query.
            dicMemoryDates.Add("Memory7", GetDimitryMemoryDay(year));
            return dicMemoryDates;
        }

        /// <summary>
        /// Reads the start dates of four weeks from the year file and derives each week's end date
        /// from its start.
        /// </summary>
        public static Dictionary<string, DateTime> GetSedmByYear(int year)
        {
            // Titles are mapped to keys by GetSedmSystemNameByTitle. Two matching events with the
            // same key, or any unmapped title (key ""), make ToDictionary throw on the duplicate
            // key.
            Dictionary<string, DateTime> dicSedms = (from p in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db." + year.ToString() + ".xml")).Descendants("event")
                    where p.Attribute("title").Value.Contains("Неделя о мытаре и фарисее") ||
                            p.Attribute("content").Value.Contains("Масленица, сплошная седмица") ||
                            p.Attribute("title").Value.Contains("Пасха. Светлое Христово Воскресение") ||
                            p.Attribute("title").Value.Contains("День Святой Троицы. Пятидесятница")
                    select new
                    {
                        // An event matched on its content gets that fixed content text as its
                        // title, so GetSedmSystemNameByTitle maps it to Sedm2Begin; title-matched
                        // events keep their own titles.
                        PostDate = new DateTime(year, Convert.ToInt32(p.Attribute("m").Value),
                            Convert.ToInt32(p.Attribute("d").Value)),
                        Title = (p.Attribute("content").Value.Contains("Масленица, сплошная седмица")) ? "Масленица, сплошная седмица" : 
                                p.Attribute("title").Value
                    }).ToDictionary(o => GetSedmSystemNameByTitle(o.Title), o => o.PostDate);
            // Each end is its start plus six days, e.g. Sedm3Begin on 16 April gives Sedm3End on
            // 22 April. All four start events must exist in the year's file, or the indexer throws
            // KeyNotFoundException.
            dicSedms.Add("Sedm1End", dicSedms["Sedm1Begin"].AddDays(6));
            dicSedms.Add("Sedm2End", dicSedms["Sedm2Begin"].AddDays(6));
            dicSedms.Add("Sedm3End", dicSedms["Sedm3Begin"].AddDays(6));
            dicSedms.Add("Sedm4End", dicSedms["Sedm4Begin"].AddDays(6));
            return dicSedms;
        }

        /// <summary>
        /// Builds a fresh dictionary on each call, mapping both the opening-day label and the
        /// ongoing label of each fast to one short label; keys include the trailing period, so
        /// lookups need the exact text.
        /// </summary>
        public static Dictionary<string, string> GetMainPosts()
        {
            return new Dictionary<string, string>()
                {
                    { "Начало Рождественского поста.", "Рожд. пост." },
                    { "Рождественский пост.", "Рожд. пост." },
                    { "Чистый понедельник. Начало Великого поста.", "Великий пост." },
                    { "Великий пост.", "Великий пост." },
                    { "Начало Петрова поста.", "Петров пост." },
                    { "Петров пост.", "Петров пост." },
                    { "Начало Успенского поста.", "Успенский пост." },
                    { "Успенский пост.", "Успенский пост." }
                };
        }

        /// <summary>
        /// Searches the eight days from 1 November through 8 November of the year, inclusive, and
        /// returns the first Saturday. Any seven consecutive days contain a Saturday, so the
        /// DateTime.MinValue fallback is never returned. Example: in 2023, 1 November is a
        /// Wednesday, so the loop stops on 4 November; when 1 November itself is a Saturday, that
        /// date is returned, not 8 November.
        /// </summary>
        public static DateTime GetDimitryMemoryDay(int year)
        {
            var dt = new DateTime(year, 11, 8);
            var dt2 = dt.AddDays(-7);
            var minDate = DateTime.MinValue;

            foreach (var day in EachDay(dt2, dt))
            {
                if (day.DayOfWeek == DayOfWeek.Saturday)
                {
                    minDate = day;
                    break;
                }
            }
            return minDate;
        }

        /// <summary>
        /// Yields each date from from through thru inclusive, with the time stripped, and nothing
        /// when from is later than thru. The sequence is lazy, so the caller's break ends it early.
        /// </summary>
        private static IEnumerable<DateTime> EachDay(DateTime from, DateTime thru)
        {
            for (var day = from.Date; day.Date <= thru.Date; day = day.AddDays(1))
                yield return day;
        }

        /// <summary>
        /// Maps titles to the keys GetPostsByYear stores; tests run in order, the first match wins,
        /// and an unmatched title gives "".
        /// </summary>
        private static string GetSystemNameByTitle(string title)
        {
            if (title.Contains("Начало Великого поста"))
                return "GreatPostBegin";
            else if (title.Contains("Окончание Великого поста"))
                return "GreatPostEnd";
            else if (title.Contains("Начало Петрова поста"))
                return "PiterPostBegin";
            else return "";
        }

        /// <summary>
        /// Order matters: a title containing the first test's text maps to Memory1 before any week
        /// test runs. Memory2 to Memory4 need both the marker GetMemoryDatesByYear prepends and the
        /// week text; anything unmatched gives "".
        /// </summary>
        private static string GetMemorySystemNameByTitle(string title)
        {
            if (title.Contains("Вселенская родительская"))
                return "Memory1";
            else if (title.Contains("Суббота Родительская.") && title.Contains("2-я седмица Великого поста"))
                return "Memory2";
            else if (title.Contains("Суббота Родительская.") && title.Contains("3-я седмица Великого поста"))
                return "Memory3";
            else if (title.Contains("Суббота Родительская.") && title.Contains("4-я седмица Великого поста"))
                return "Memory4";
            else if (title.Contains("Радоница, поминовение усопших"))
                return "Memory5";
            else if (title.Contains("Троицкая родительская суббота"))
                return "Memory6";
            else return "";
        }

        /// <summary>
        /// Returns the Begin keys that GetSedmByYear later pairs with End keys, or "" for any other
        /// title.
        /// </summary>
        private static string GetSedmSystemNameByTitle(string title)
        {
            if (title.Contains("Неделя о мытаре и фарисее"))
                return "Sedm1Begin";
            else if (title.Contains("Масленица, сплошная седмица"))
                return "Sedm2Begin";
            else if (title.Contains("Пасха. Светлое Христово Воскресение"))
                return "Sedm3Begin";
            else if (title.Contains("День Святой Троицы. Пятидесятница"))
                return "Sedm4Begin";
            else return "";
        }

        /// <summary>
        /// Loads the text resource txt.&lt;fileId&gt;&lt;suffix&gt;.txt as UTF-8. For id 338 or 339
        /// the text is looked up under origid instead. The suffix "_1" is chosen when fileId and
        /// the first five characters of date match one of the listed pairs; otherwise the plain
        /// file is used. Example: fileId 242 with date "17.09.2023" loads txt.242_1.txt, while the
        /// same id with any other date loads txt.242.txt.
        /// </summary>
        public static string GetTextContentById(int id, int origid, string date)
        {
            int fileId = (id == 338 || id == 339) ? origid : id;

            string addFile = "";
            // Each check pairs a distinct fileId, so at most one can set the suffix. date needs at
            // least five characters, or Substring throws ArgumentOutOfRangeException.
            if (fileId == 242 && date.Substring(0, 5) == "17.09")
                addFile = "_1";
            if (fileId == 143 && date.Substring(0, 5) == "28.05")
                addFile = "_1";
            if (fileId == 188 && date.Substring(0, 5) == "18.07")
                addFile = "_1";
            if (fileId == 237 && date.Substring(0, 5) == "12.09")
                addFile = "_1";
            if (fileId == 118 && date.Substring(0, 5) == "30.04")
                addFile = "_1";
            if (fileId == 141 && date.Substring(0, 5) == "20.09")
                addFile = "_1";
            if (fileId == 160 && date.Substring(0, 5) == "02.10")
                addFile = "_1";
            if (fileId == 21 && date.Substring(0, 5) == "25.10")
                addFile = "_1";
            if (fileId == 139 && date.Substring(0, 5) == "22.05")
                addFile = "_1";

            // A missing resource gives a null stream, and the StreamReader constructor then throws
            // ArgumentNullException.
            StreamReader reader = new StreamReader(
                        typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                     AppHelper.GetResourceName() +    "txt." + fileId.ToString() + addFile + ".txt"), System.Text.Encoding.UTF8);
            string text = reader.ReadToEnd();
            reader.Close();
            return text;
        }

        /// <summary>
        /// Deserializes db3.&lt;s&gt;.dat into a string-to-string dictionary on every call; s goes
        /// verbatim into the resource name.
        /// </summary>
        public static Dictionary<string, string> GetTextReadings(string s)
        {
            SharpSerializer serializer = new SharpSerializer(binary: true);
            Stream stream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
            AppHelper.GetResourceName() + "db3." + s + ".dat");
            return (Dictionary<string, string>)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Linear search returning the FileName of the first reading whose Title or Title2 equals
        /// title exactly; returns "" when nothing matches or the list is empty.
        /// </summary>
        public static string GetReadingHashByTitle(List<ReadingInfo> lstReadings, string title)
        {
            foreach (ReadingInfo r in lstReadings)
            {
                if (r.Title == title || r.Title2 == title)
                    return r.FileName;
            }
            return "";
        }

        /// <summary>
        /// Same as GetTextReadings, but reads from the db5 folder.
        /// </summary>
        public static Dictionary<string, string> GetTextTropars(string s)
        {
            SharpSerializer serializer = new SharpSerializer(binary: true);
            Stream stream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
            AppHelper.GetResourceName() + "db5." + s + ".dat");
            return (Dictionary<string, string>)serializer.Deserialize(stream);
        }

        #region AkafistsPsalms

        /// <summary>
        /// Lists every prayer element in file order; the file attribute is parsed as the numeric
        /// Id, cs "1" sets IsCS and any other value leaves it false, and TextColor comes from
        /// objTheme.
        /// </summary>
        public static List<PrayerInfo> GetAllPrayers(ThemeInfo objTheme)
        {
            return (from i in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db.prayers.xml")).Descendants("prayer")
                    select new PrayerInfo
                    {
                        Title = i.Attribute("title").Value,
                        Id = Convert.ToInt32(i.Attribute("file").Value),
                        IsCS = i.Attribute("cs").Value == "1",
                        TextColor = objTheme.TextColor
                    }).ToList();
        }

        /// <summary>
        /// Returns the first prayer whose file attribute equals Id as a decimal string; unlike
        /// GetAllPrayers, TextColor is not set. No match makes ToList()[0] throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static PrayerInfo GetPrayerInfoById(int Id)
        {
            return (from i in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db.prayers.xml")).Descendants("prayer")
                    where i.Attribute("file").Value == Id.ToString()
                    select new PrayerInfo
                    {
                        Title = i.Attribute("title").Value,
                        Id = Convert.ToInt32(i.Attribute("file").Value),
                        IsCS = i.Attribute("cs").Value == "1"
                    }).ToList()[0];
        }

        /// <summary>
        /// Reads txt2.&lt;filename&gt;.txt as UTF-8; filename goes verbatim into the resource name,
        /// so it must match exactly.
        /// </summary>
        public static string GetPrayerContentById(string filename)
        {
            StreamReader reader = new StreamReader(
                        typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                        AppHelper.GetResourceName() + "txt2." + filename + ".txt"), System.Text.Encoding.UTF8);
            string text = reader.ReadToEnd();
            reader.Close();
            return text;
        }

        /// <summary>
        /// Same shape as GetAllPrayers, over the psalm elements of db.psalms.xml.
        /// </summary>
        public static List<PrayerInfo> GetAllPsalms(ThemeInfo objTheme)
        {
            return (from i in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db.psalms.xml")).Descendants("psalm")
                    select new PrayerInfo
                    {
                        Title = i.Attribute("title").Value,
                        Id = Convert.ToInt32(i.Attribute("file").Value),
                        IsCS = i.Attribute("cs").Value == "1",
                        TextColor = objTheme.TextColor
                    }).ToList();
        }

        /// <summary>
        /// Psalm counterpart of GetPrayerInfoById, with the same throw on no match and no
        /// TextColor.
        /// </summary>
        public static PrayerInfo GetPsalmInfoById(int Id)
        {
            return (from i in XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db.psalms.xml")).Descendants("psalm")
                    where i.Attribute("file").Value == Id.ToString()
                    select new PrayerInfo
                    {
                        Title = i.Attribute("title").Value,
                        Id = Convert.ToInt32(i.Attribute("file").Value),
                        IsCS = i.Attribute("cs").Value == "1"
                    }).ToList()[0];
        }

        /// <summary>
        /// Reads txt3.&lt;filename&gt;.txt as UTF-8, with the same exact-name rule as
        /// GetPrayerContentById.
        /// </summary>
        public static string GetPsalmContentById(string filename)
        {
            StreamReader reader = new StreamReader(
                        typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                        AppHelper.GetResourceName() + "txt3." + filename + ".txt"), System.Text.Encoding.UTF8);
            string text = reader.ReadToEnd();
            reader.Close();
            return text;
        }

        #endregion

        /// <summary>
        /// Returns the parsed db.&lt;y&gt;.xml so callers can run their own queries; every call
        /// reparses the resource.
        /// </summary>
        public static XDocument GetHolidayYearData(int y)
        {
            return XDocument.Load(
                typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream(
                AppHelper.GetResourceName() + "db." + y.ToString() + ".xml"));
        }

        /// <summary>
        /// Short form used by GetGreatHolidaysByYear: day, a space, the three-letter month
        /// abbreviation and a trailing space, e.g. 5 March gives "5 мар ". The month table is
        /// rebuilt on every call.
        /// </summary>
        private static string FormatDateString(DateTime dt)
        {
            Dictionary<int, string> monthNames = new Dictionary<int, string>();
            monthNames.Add(1, "янв");
            monthNames.Add(2, "фев");
            monthNames.Add(3, "мар");
            monthNames.Add(4, "апр");
            monthNames.Add(5, "мая");
            monthNames.Add(6, "июн");
            monthNames.Add(7, "июл");
            monthNames.Add(8, "авг");
            monthNames.Add(9, "сен");
            monthNames.Add(10, "окт");
            monthNames.Add(11, "ноя");
            monthNames.Add(12, "дек");
            return dt.Day.ToString() + " " + monthNames[dt.Month] + " ";
        }

        /// <summary>
        /// Day followed by the full month name, with no year and no trailing space, e.g. 1
        /// September gives "1 сентября".
        /// </summary>
        public static string FormatLongDateString(DateTime dt)
        {
            Dictionary<int, string> monthNames = new Dictionary<int, string>();
            monthNames.Add(1, "января");
            monthNames.Add(2, "февраля");
            monthNames.Add(3, "марта");
            monthNames.Add(4, "апреля");
            monthNames.Add(5, "мая");
            monthNames.Add(6, "июня");
            monthNames.Add(7, "июля");
            monthNames.Add(8, "августа");
            monthNames.Add(9, "сентября");
            monthNames.Add(10, "октября");
            monthNames.Add(11, "ноября");
            monthNames.Add(12, "декабря");

            return dt.Day.ToString() + " " + monthNames[dt.Month];
        }

        /// <summary>
        /// Full date with the year and the "г." suffix, e.g. 9 May 2024 gives "9 мая 2024 г."; the
        /// array is indexed by Month - 1 because months run from 1 to 12.
        /// </summary>
        public static string GetFormattedDate(DateTime dt)
        {
            string[] monthN = {    "января", "февраля", "марта",
                                    "апреля", "мая", "июня",
                                    "июля", "августа", "сентября",
                                    "октября", "ноября", "декабря"};
            return dt.Day.ToString() + " " + monthN[dt.Month - 1] + " " + dt.Year.ToString() + " г."; 
        }

        /// <summary>
        /// Splits value on '$', dropping empty pieces, and turns each piece into a 14-point span: a
        /// leading '!' gives bold text in the theme's color, a leading '^' gives bold red, and the
        /// marker is removed; any other piece stays plain. Example: "!A$b$^C" gives bold A, plain b
        /// and bold red C. A null value returns an empty FormattedString.
        /// </summary>
        public static FormattedString GetHolidayContentInfo(string value, ThemeInfo objTheme)
        {
            FormattedString fmtString = new FormattedString();
            Color clrRed = Color.FromHex("#e51400");
            Color clrText = objTheme.TextColor;
            if (value != null)
            {
                string[] s = value.Split(new string[] { "$" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in s)
                {
                    // Only the first character is tested, so "!^X" becomes bold theme-colored
                    // "^X".
                    if (str.StartsWith("!"))
                    {
                        fmtString.Spans.Add(new Span 
                        { 
                            Text = str.Substring(1), 
                            FontAttributes = FontAttributes.Bold,
                            ForegroundColor = clrText,
                            FontSize = 14
                        });
                    }
                    else
                        if (str.StartsWith("^"))
                        {
                            fmtString.Spans.Add(new Span 
                            { 
                                Text = str.Substring(1), 
                                FontAttributes = FontAttributes.Bold,
                                ForegroundColor = clrRed,
                                FontSize = 14
                            });
                        }
                    else
                            fmtString.Spans.Add(new Span 
                            { 
                                Text = str,
                                ForegroundColor = clrText,
                                FontSize = 14
                            });
                }
            }
            return fmtString;
        }

        /// <summary>
        /// Splits value at its first '^' or, when there is none, at its first '@'. With '^' the
        /// part before is bold with a space appended and the part after is trimmed on both sides;
        /// with '@' the part before is italic as is and the part after loses trailing whitespace
        /// only. Example: "Title^ body " gives bold "Title " and plain "body". Later markers stay
        /// in the text, and a null or empty value gives no spans.
        /// </summary>
        public static FormattedString GetPrayerContentInfo(string value, Color clrText, double fntSize)
        {
            FormattedString fmtString = new FormattedString();
            Color clrRed = Color.FromHex("#e51400");

            if (value != null && value != "")
            {
                if (value.IndexOf("^") != -1)
                {
                    fmtString.Spans.Add(new Span { Text = value.Substring(0, value.IndexOf("^")) + " ", FontAttributes = FontAttributes.Bold, ForegroundColor = clrText, FontSize = fntSize });
                    fmtString.Spans.Add(new Span { Text = value.Substring(value.IndexOf("^") + 1).Trim(), ForegroundColor = clrText, FontSize = fntSize });
                }
                else if (value.IndexOf("@") != -1)
                {
                    fmtString.Spans.Add(new Span { Text = value.Substring(0, value.IndexOf("@")), FontAttributes = FontAttributes.Italic, ForegroundColor = clrText, FontSize = fntSize });
                    fmtString.Spans.Add(new Span { Text = value.Substring(value.IndexOf("@") + 1).TrimEnd(), ForegroundColor = clrText, FontSize = fntSize });
                }
                else
                {
                    // Without either marker the whole value, trimmed, becomes one plain span.
                    fmtString.Spans.Add(new Span { Text = value.Trim(), ForegroundColor = clrText, FontSize = fntSize });
                }
            }

            return fmtString;
        }

        /// <summary>
        /// Maps the font setting and the isCS flag to a size: Small gives 16 or 20, Normal and
        /// Medium 18 or 24, Large 20 or 28, and any other value 14 or 18, the first number in each
        /// pair being for isCS false.
        /// </summary>
        public static int GetFontSize(int tftSettingValue, bool isCS)
        {
            if (tftSettingValue == (int)(GlobalConstants.TextFontSettings.Normal) || tftSettingValue == (int)(GlobalConstants.TextFontSettings.Medium))
                return (!isCS) ? 18 : 24;
            else
                if (tftSettingValue == (int)(GlobalConstants.TextFontSettings.Small))
                    return (!isCS) ? 16 : 20;
                else
                    if (tftSettingValue == (int)(GlobalConstants.TextFontSettings.Large))
                        return (!isCS) ? 20 : 28;
                    else
                        return (!isCS) ? 14 : 18;
        }

        /// <summary>
        /// Standard and any unrecognised value both use the app's TextColor resource; White gives
        /// black text and Black gives the LightTextColor resource. Application.Current must exist
        /// and its resources must hold these keys, or the lookup throws.
        /// </summary>
        public static Color GetTextColor(int tbtSettingValue)
        {
            if (tbtSettingValue == (int)(GlobalConstants.TextBackgroundThemes.Standard))
                return (Color)Xamarin.Forms.Application.Current.Resources["TextColor"];
            else
                if (tbtSettingValue == (int)(GlobalConstants.TextBackgroundThemes.White))
                    return Color.Black;
                else
                    if (tbtSettingValue == (int)(GlobalConstants.TextBackgroundThemes.Black))
                        return (Color)Xamarin.Forms.Application.Current.Resources["LightTextColor"];
                    else
                        return (Color)Xamarin.Forms.Application.Current.Resources["TextColor"];
        }

        /// <summary>
        /// Reads the persisted CurrentTheme setting, defaulting to Light, and fills a ThemeInfo
        /// with the colors of the Dark, Light or Brown theme. Id always holds the stored value, but
        /// for any other value no color property is assigned. Callers such as GetAllIcons and
        /// GetHolidayContentInfo read colors from the returned object.
        /// </summary>
        public static ThemeInfo GetThemeInfo()
        {
            ThemeInfo objTheme = new ThemeInfo();
            // The "CurrentTheme" key must match the key the setting is saved under, or the Light
            // default is always returned.
            int cht = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("CurrentTheme", (int)GlobalConstants.AppThemes.Light);
            objTheme.Id = cht;
            if (cht == (int)(GlobalConstants.AppThemes.Dark))
            {
                objTheme.MainBackgroundColor = Color.FromHex("#121212");
                objTheme.MainTextColor = Color.White;
                objTheme.OtherMonthBackgroundColor = Color.FromHex("#272727");
                objTheme.OtherMonthTextColor = Color.WhiteSmoke;

                objTheme.GridLinesColor = Color.White;
                objTheme.PostColor = Color.FromHex("#84C9FB");

                objTheme.TextColor = Color.White;
                objTheme.NotesTextColor = Color.FromHex("#84C9FB");
                objTheme.EditorNotesTextColor = Color.FromHex("#84C9FB");

                objTheme.DrawerBackgroundColor = Color.FromHex("#18242B");
                objTheme.DrawerTextColor = Color.White;
                objTheme.SelectedItemColor = Color.FromHex("#272727");

                objTheme.ThumbColor = Color.FromHex("#272727");
                objTheme.TabColor = Color.FromHex("#84C9FB");
            }
            else
                if (cht == (int)(GlobalConstants.AppThemes.Light))
                {
                    objTheme.MainBackgroundColor = Color.White;
                    objTheme.MainTextColor = Color.Black;
                    objTheme.OtherMonthBackgroundColor = Color.WhiteSmoke;
                    objTheme.OtherMonthTextColor = Color.FromHex("#919191");

                    objTheme.GridLinesColor = Color.Default;
                    objTheme.PostColor = Color.Blue;

                    objTheme.TextColor = Color.FromHex("#4A4E52");
                    objTheme.NotesTextColor = Color.FromHex("#555F61");
                    objTheme.EditorNotesTextColor = Color.FromHex("#4A4E52");

                    objTheme.DrawerBackgroundColor = Color.White;
                    objTheme.DrawerTextColor = Color.FromHex("#161616");
                    objTheme.SelectedItemColor = Color.FromHex("#E5EDF3");

                    objTheme.ThumbColor = Color.FromHex("#BFBFBF");
                    objTheme.TabColor = Color.FromHex("#00727B");
                }
            else
                    if (cht == (int)(GlobalConstants.AppThemes.Brown))
                    {
                        objTheme.MainBackgroundColor = Color.FromHex("#C8C0AD");
                        objTheme.MainTextColor = Color.Black;
                        objTheme.OtherMonthBackgroundColor = Color.LightGray;
                        objTheme.OtherMonthTextColor = Color.FromHex("#919191");

                        objTheme.GridLinesColor = Color.FromHex("#00727B");
                        objTheme.PostColor = Color.Blue;

                        objTheme.TextColor = Color.Black;
                        objTheme.NotesTextColor = Color.FromHex("#181714");
                        objTheme.EditorNotesTextColor = Color.FromHex("#181714");

                        objTheme.DrawerBackgroundColor = Color.FromHex("#F4ECD8");
                        objTheme.DrawerTextColor = Color.FromHex("#161616");
                        objTheme.SelectedItemColor = Color.FromHex("#E5EDF3");

                        objTheme.ThumbColor = Color.FromHex("#BFBFBF");
                        objTheme.TabColor = Color.FromHex("#00727B");
                    }
            return objTheme;
        }
    }
}
