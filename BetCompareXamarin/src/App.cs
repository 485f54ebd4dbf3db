using BetCompareXamarin.View;
using Xamarin.Forms;

namespace BetCompareXamarin
{
    /// <summary>
    /// The app's start: the phone's Xamarin.Forms platform creates it and shows its MainPage.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new MainPage();
        }
    }
}
