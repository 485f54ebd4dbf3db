/*
 * Code-behind for a video list page where tapping a row opens a modal VideoPage, which in turn
 * launches the video's URL.
 */
using BetCompare.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
    public partial class Videos : ContentPage
    {
        public Videos()
        {
            InitializeComponent();
        }
        public void OnItemSelected(object sender, ItemTappedEventArgs args)

        {
            VideoViewModel video = args.Item as VideoViewModel;
            if (video != null)
            {
                // Building VideoPage opens the URL at once, and the push is not awaited, so the
                // selection clears right away.
                Navigation.PushModalAsync(new VideoPage(video));

                // Since the app is modal now, it won't push back, so we need this hack
                list.SelectedItem = null;
            }
        }
    }
}
