// The phone's stand-in: shows the shown page as numbered text and carries out a person's taps,
// typing and the back button on it, raising Appearing as a phone does when a page is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace PravCalendar.Host
{
    public class Screen
    {
        private readonly NavigationPage _navigation;
        private readonly List<object> _shown = new List<object>();
        private readonly Dictionary<ScrollView, Element> _scrolledTo = new Dictionary<ScrollView, Element>();
        private Page _appearedPage;

        public Screen(Application app)
        {
            this._navigation = (NavigationPage)app.MainPage;
            this.Do(app.SendStart);
        }

        public Page CurrentPage => this._navigation.CurrentPage;

        /// <summary>
        /// The elements that the last Render numbered, from 1.
        /// </summary>
        public IReadOnlyList<object> Shown => this._shown;

        public bool UseColours { get; set; }

        public void Tap(int number) => this.Do(() =>
        {
            object target = this._shown[number - 1];
            if (target is Button button)
            {
                button.SendClicked();
                return;
            }

            if (target is Switch toggle)
            {
                toggle.IsToggled = !toggle.IsToggled;
                return;
            }

            if (target is Span span)
            {
                span.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped((View)span.Parent.Parent);
                return;
            }

            for (var element = (Element)target; element != null; element = element.Parent)
            {
                var recognizer = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (recognizer != null)
                {
                    recognizer.SendTapped((View)element);
                    return;
                }
            }
        });

        /// <summary>
        /// Text is set in one step, so TextChanged fires once and an Entry's Completed never fires,
        /// where typing on a phone changes the text a character at a time and the return key raises
        /// Completed.
        /// </summary>
        public void Type(int number, string text) => this.Do(() =>
        {
            switch (this._shown[number - 1])
            {
                case InputView input:
                    input.Text = text;
                    break;
                case Picker picker:
                    picker.SelectedIndex = picker.Items.IndexOf(text);
                    break;
            }
        });

        /// <summary>
        /// Back pops the top page at once without asking the page's OnBackButtonPressed, and does
        /// nothing on the root page, unlike Android's back button, which asks OnBackButtonPressed
        /// first and on the root page hands the press to Android, which closes the activity.
        /// </summary>
        public void Back() => this.Do(() =>
        {
            if (this._navigation.StackDepth > 1)
            {
                this._navigation.PopAsync(false);
            }
        });

        public string Render()
        {
            this._shown.Clear();
            var text = new StringBuilder();
            this.Walk(this.CurrentPage, text, null);
            return text.ToString();
        }

        /// <summary>
        /// Runs an action on the main thread as the phone runs a person's input, then raises
        /// Appearing on the page shown after it.
        /// </summary>
        public void Do(Action action) => HostPlatform.Loop.Run(() =>
        {
            action();
            this.ShowCurrentPage();
        });

        /// <summary>
        /// Raises Disappearing on the page that was shown and Appearing on the one shown now.
        /// </summary>
        private void ShowCurrentPage()
        {
            Page page = this.CurrentPage;
            if (page != this._appearedPage)
            {
                this._appearedPage?.SendDisappearing();
                this._appearedPage = page;
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        private void Walk(Element element, StringBuilder text, Dictionary<object, string> names)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            if (element is Page page)
            {
                names = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(f => typeof(Element).IsAssignableFrom(f.FieldType))
                    .Select(f => (Value: f.GetValue(page), f.Name))
                    .Where(f => f.Value != null)
                    .GroupBy(f => f.Value)
                    .ToDictionary(g => g.Key, g => g.First().Name);
            }

            switch (element)
            {
                case Label label when label.FormattedText != null && label.FormattedText.Spans.Any(s => s.GestureRecognizers.Count > 0):
                    foreach (Span span in label.FormattedText.Spans)
                    {
                        this.Add(text, span, span.Text, span.TextColor, Color.Default);
                    }

                    break;
                case Label label:
                    this.Add(text, label, label.FormattedText?.ToString() ?? label.Text, label.TextColor, label.BackgroundColor != Color.Default ? label.BackgroundColor : (label.Parent as Frame)?.BackgroundColor ?? Color.Default);
                    break;
                case Button button:
                    string caption = button.Text != null && button.Text.Any(char.IsLetterOrDigit) ? button.Text : names?.GetValueOrDefault(button) ?? button.Text;
                    this.Add(text, button, "[" + caption + "]", button.TextColor, button.BackgroundColor);
                    break;
                case Image image:
                    this.Add(text, image, "(image " + (System.IO.Path.GetFileName((image.Source as FileImageSource)?.File) ?? (image.Source as UriImageSource)?.Uri?.ToString()) + ")", Color.Default, Color.Default);
                    break;
                case Picker picker:
                    this.Add(text, picker, "<" + picker.Title + ": " + picker.SelectedItem + ">", Color.Default, Color.Default);
                    break;
                case Switch toggle:
                    this.Add(text, toggle, toggle.IsToggled ? "(switch on)" : "(switch off)", Color.Default, Color.Default);
                    break;
                case InputView input:
                    this.Add(text, input, "{" + (string.IsNullOrEmpty(input.Text) ? input.Placeholder : input.Text) + "}", Color.Default, Color.Default);
                    break;
                case ScrollView scroll when !this._scrolledTo.ContainsKey(scroll):
                    this._scrolledTo[scroll] = null;
                    ((IScrollViewController)scroll).ScrollToRequested += this.ScrollView_ScrollToRequested;
                    break;
            }

            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ScrollView scrollView && this._scrolledTo.TryGetValue(scrollView, out Element target) && target != null)
            {
                // Scrolled: what lies above the element scrolled to is off the screen, while
                // that element is still there.
                List<Element> below = children.SelectMany(this.Descendants).SkipWhile(e => e != target).ToList();
                children = below.Count > 0 ? below.Where(e => e == target || e.Parent == target.Parent) : children;
            }

            foreach (Element child in children.ToList())
            {
                this.Walk(child, text, names);
            }
        }

        private IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(this.Descendants));

        /// <summary>
        /// The request finishes at once and ScrollX and ScrollY stay unchanged, unlike a phone's
        /// ScrollView, which moves its content, animated when asked, and updates its scroll
        /// position before finishing.
        /// </summary>
        private void ScrollView_ScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var scroll = (ScrollView)sender;
            this._scrolledTo[scroll] = e.Mode == ScrollToMode.Element ? e.Element : null;
            scroll.SendScrollFinished();
        }

        private void Add(StringBuilder text, object element, string caption, Color textColor, Color backgroundColor)
        {
            if (string.IsNullOrEmpty(caption))
            {
                return;
            }

            this._shown.Add(element);
            text.Append(this._shown.Count).Append(' ');
            if (this.UseColours && textColor != Color.Default)
            {
                text.Append(Ansi(38, textColor));
            }

            if (this.UseColours && backgroundColor != Color.Default && backgroundColor.A > 0)
            {
                text.Append(Ansi(48, backgroundColor));
            }

            text.Append(caption.TrimEnd().Replace("\r\n", "\n").Replace("\n", "\n    "));
            text.AppendLine(this.UseColours ? "\u001b[0m" : "");
        }

        private static string Ansi(int kind, Color color) =>
            $"\u001b[{kind};2;{(int)(color.R * 255)};{(int)(color.G * 255)};{(int)(color.B * 255)}m";
    }
}
