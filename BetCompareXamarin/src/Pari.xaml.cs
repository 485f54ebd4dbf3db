/*
 * Code-behind for a content page built only from its XAML markup.
 */
using BetCompare.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
    public partial class Pari : ContentPage
    {
        public Pari()
        {
            InitializeComponent();
        }
    }
}
