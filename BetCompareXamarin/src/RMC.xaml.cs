using BetCompare.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
    public partial class RMC : ContentPage
    {
        public RMC()
        {
            InitializeComponent();
        }
        public void OnItemSelected(object sender, ItemTappedEventArgs args)
        {
            PronosticViewModel video = args.Item as PronosticViewModel;

            if (video != null)
            {
                Navigation.PushModalAsync(new PronosticPage(video));

                // Since the app is modal now, it won't push back, so we need this hack
                list.SelectedItem = null;
            }
        }
    }
}
