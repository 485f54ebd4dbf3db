/*
 * Code-behind for a XAML list page whose item taps reach OnItemSelected, which casts each tapped
 * item to IMatchViewModel.
 */
using BetCompare.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
    public partial class Paris : ContentPage
    {
        public Paris()
        {
            InitializeComponent();
        }


        public void OnItemSelected(object sender, ItemTappedEventArgs args)
        {
            IMatchViewModel match = args.Item as IMatchViewModel;
        }
    }
}
