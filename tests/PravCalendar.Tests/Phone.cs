using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PravCalendar.Helpers;
using PravCalendar.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PravCalendar.Tests
{
    /// <summary>
    /// The app started on the host's platform, used as a person uses it: by the text the page
    /// shows. Notes, settings and the image cache start empty in a folder of the run's own.
    /// </summary>
    public sealed class Phone
    {
        private static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "pravcalendar-tests-" + Environment.ProcessId);

        public readonly Screen Screen;
        public readonly Queue<string> Answers = new Queue<string>();
        public readonly List<string> Alerts = new List<string>();
        public readonly StringWriter Output = new StringWriter();

        public Phone(Action beforeStart = null)
        {
            HostPlatform.Init();
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }

            Directory.CreateDirectory(DataFolder);
            AppHelper.isThemeChanged = false;
            HostPlatform.Output = this.Output;
            HostPlatform.Answer = (title, message, buttons) =>
            {
                this.Alerts.Add(title + ": " + message + " [" + string.Join("|", buttons) + "]");
                return this.Answers.Count > 0 ? this.Answers.Dequeue() : buttons.Last();
            };
            beforeStart?.Invoke();
            this.Screen = new Screen(new App());
        }

        public string Page => this.Screen.Render();

        public Page Current => this.Screen.CurrentPage;

        [ModuleInitializer]
        internal static void UseOwnDataFolder() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);

        /// <summary>
        /// The number of the shown element with the given text, else of the first that holds it.
        /// </summary>
        public int Find(string text)
        {
            string[] lines = this.Page.Split('\n');
            string line = lines.FirstOrDefault(l => l.Substring(l.IndexOf(' ') + 1) == text)
                ?? lines.FirstOrDefault(l => l.Substring(l.IndexOf(' ') + 1).Contains(text));
            Assert.True(line != null, "Not shown: " + text + "\n" + string.Join("\n", lines));
            return int.Parse(line.Substring(0, line.IndexOf(' ')));
        }

        public Phone Tap(string text)
        {
            this.Screen.Tap(this.Find(text));
            return this;
        }

        public Phone Type(string text, string value)
        {
            this.Screen.Type(this.Find(text), value);
            return this;
        }

        public Phone Back()
        {
            this.Screen.Back();
            return this;
        }

        /// <summary>
        /// Opens the calendar on a date, as search and the feast list do.
        /// </summary>
        public Phone OpenDay(DateTime date)
        {
            this.Screen.Do(() => this.Current.Navigation.PushAsync(new MainPage(date)));
            return this;
        }

        /// <summary>
        /// The shown elements of a kind, in the order shown.
        /// </summary>
        public List<T> Shown<T>()
        {
            this.Screen.Render();
            return this.Screen.Shown.OfType<T>().ToList();
        }

        /// <summary>
        /// The calendar's 42 day cells, Monday first.
        /// </summary>
        public List<Label> Cells() => this.Shown<Label>().Where(l => l.Parent is Frame).ToList();

        public Label Cell(DateTime date)
        {
            var first = new DateTime(date.Year, date.Month, 1);
            return this.Cells()[(((int)first.DayOfWeek + 6) % 7) + date.Day - 1];
        }
    }
}
