/*
 * Code-behind for a content page whose layout comes only from its XAML.
 */
using BetCompare.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
    public partial class Affiches : ContentPage
    {
        public Affiches()
        {
            InitializeComponent();
        }
    }
}
