// The phone's stand-in: starts the app and lets a person use it, one command a line:
// "tap N", "type N text" ("type N" alone empties it), "back"; alerts take the next line as the chosen button.
using System;
using Xamarin.Forms;

namespace PravCalendar.Host
{
    public static class Program
    {
        public static int Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            HostPlatform.Init();
            HostPlatform.Answer = (title, message, buttons) =>
            {
                Console.WriteLine("== " + title + (message != null ? ": " + message : ""));
                Console.WriteLine("   buttons: " + string.Join(" | ", buttons));
                string answer;
                while ((answer = Console.ReadLine()?.Trim()) != null && Array.IndexOf(buttons, answer) < 0)
                {
                    Console.WriteLine("   type one of the buttons");
                }

                return answer;
            };

            // Here the app is built and started directly, where on Android the platform's activity
            // calls Forms.Init and LoadApplication, which starts it; HostPlatform.Init above takes
            // Forms.Init's place.
            var screen = new Screen(new App());
            screen.UseColours = !Console.IsOutputRedirected;
            Console.Write(screen.Render());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 3);
                try
                {
                    if (words[0] == "tap" && words.Length > 1)
                    {
                        screen.Tap(int.Parse(words[1]));
                    }
                    else if (words[0] == "type" && words.Length > 1)
                    {
                        screen.Type(int.Parse(words[1]), words.Length > 2 ? words[2] : "");
                    }
                    else if (words[0] == "back")
                    {
                        screen.Back();
                    }
                    else
                    {
                        Console.WriteLine("Commands: tap N, type N text, back");
                        continue;
                    }
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException)
                {
                    Console.WriteLine("No element " + words[1]);
                    continue;
                }

                Console.WriteLine("----- " + screen.CurrentPage.GetType().Name);
                Console.Write(screen.Render());
            }

            return 0;
        }
    }
}
