/*
 * Code-behind for a second pronostic list page with the same tap-to-open behaviour, pushing a
 * modal PronosticPage.
 */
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
            PronosticViewModel pronostic = args.Item as PronosticViewModel;

            if (pronostic != null)
            {
                // The page uses the pronostic's current text without loading it, and the selection
                // is cleared without waiting for the push.
                Navigation.PushModalAsync(new PronosticPage(pronostic));

                // Since the app is modal now, it won't push back, so we need this hack
                list.SelectedItem = null;
            }
        }
    }
}
