/*
 * Modal page that shows a pronostic's text as HTML inside the web view declared in its XAML.
 */
using BetCompare.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
    public partial class PronosticPage : ContentPage
    {
        public PronosticPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The parameterless constructor runs first, so the XAML controls exist before webView is
        /// looked up.
        /// </summary>
        public PronosticPage(PronosticViewModel pronostic) : this()
        {

            BindingContext = pronostic;
            var htmlSource = new HtmlWebViewSource();
            // The text goes raw into the body, so any tags in it are rendered as markup, and a
            // null Pronostic gives an empty body.
            htmlSource.Html = string.Format("<html><body>{0}</body></html>", pronostic.Pronostic);
            WebView webView = this.FindByName<WebView>("webView");
            webView.Source = htmlSource;
        }
    }
}
