/*
 * Tabbed root page whose tabs come from XAML, all bound to the shared MainViewModel singleton.
 */
using BetCompareXamarin.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
	public partial class MainPage : TabbedPage
	{
		public MainPage ()
		{
			InitializeComponent();
            BindingContext = MainViewModel.Singleton;
		}
	}

}
