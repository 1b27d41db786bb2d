/*
 * Sets the app's main page to a navigation stack rooted at MainPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PravCalendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new MainPage());
        }
    }
}
