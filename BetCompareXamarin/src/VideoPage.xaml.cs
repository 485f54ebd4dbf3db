/*
 * Page that binds a video and asks the platform to open its URL outside the app.
 */
using System;

using BetCompare.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BetCompareXamarin.View
{
    public partial class VideoPage : ContentPage
    {
        public VideoPage()
        {
            InitializeComponent();
        }
        public VideoPage(VideoViewModel video) : this()
        {
            BindingContext = video;
            // new Uri throws if VideoUrl is null or not an absolute URI, and the page is then
            // never built.
            Device.OpenUri(new Uri(video.VideoUrl));
        }
    }
}
