/*
 * Scrapes a listing page for recent items and follows each item's title link to its own page,
 * where the src of the embedded iframe becomes the video URL. GetVideos calls FillVideos(url),
 * which fetches the listing. FillVideos(doc) then walks the first 15 items one after another,
 * awaiting each item page download in GetUrl. GetUrl also writes YoutubeId onto the VideoViewModel
 * it is handed, so it must receive the instance being filled. ErrorMessage holds the last failure
 * text and is never cleared on success.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BetCompareModel.Html;
using HtmlAgilityPack;

namespace BetCompare.ViewModel
{
    public class BuzzReader
    {
        /// <summary>
        /// Set whenever a fetch returns no document or a step throws; a later successful call
        /// leaves the old text in place.
        /// </summary>
        public string ErrorMessage { get; set; }

        public async Task<ObservableCollection<VideoViewModel>> GetVideos()
        {
            string url = "http://sport-buzz.fr/page/0/";
            return await FillVideos(url);
        }

        /// <summary>
        /// Returns null rather than an empty collection both when the document is null and when an
        /// exception occurs, so a null result means failure and an empty one means no usable items.
        /// </summary>
        private async Task<ObservableCollection<VideoViewModel>> FillVideos(string url)
        {
            try
            {
                var doc = await HtmlHelper.GetHtmlDocument(url);
                if (doc != null)
                {
                    return await FillVideos(doc);
                }
                ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
            }
            catch (Exception e)
            {
                ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
            }
            return null;
        }

       private async Task<ObservableCollection<VideoViewModel>> FillVideos(HtmlDocument doc)
        {
            ObservableCollection<VideoViewModel> result = new ObservableCollection<VideoViewModel>();

            var videos = doc.FindSubElementsWithAttribute("div", "class", "recent-item");

                // The cap bounds the number of extra page downloads, since GetUrl fetches one page
                // per item.
                foreach (var nodeCarousel in videos.Take(15))
                {
                    // Each item has its own try, so an item whose markup breaks a lookup is
                    // skipped and the loop continues.
                    try
                    {
                        VideoViewModel video = new VideoViewModel();

                        video.Titre = GetTitre(nodeCarousel);

                        // Besides returning the iframe src, GetUrl sets video.YoutubeId when the
                        // source contains "youtube".
                        video.VideoUrl =  await GetUrl(nodeCarousel, video);

                        video.UrlImage = GetImage(nodeCarousel);

                        // Null and empty URLs, from items with no iframe or no entry div, fail
                        // this test and are dropped, as are embeds from other hosts.
                        if (video.VideoUrl != null && (video.VideoUrl.Contains("youtube") || video.VideoUrl.Contains("dailymotion")))
                        {
                            result.Add(video);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.Message);
                    }
                }
            return result;
        }

        /// <summary>
        /// Returns the src of the first img; if any step throws, including when there is no img,
        /// the catch logs it and the method returns an empty string.
        /// </summary>
        private string GetImage(HtmlNode node)
        {
            try
            {
                var div = node.Descendants("img").FirstOrDefault();
                return div.GetAttributeValue("src", "");
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
            return string.Empty;
        }

        private static string GetTitre(HtmlNode nodeVideo)
        {
            string titre = nodeVideo.Descendants("h3").FirstOrDefault().FirstChild.InnerHtml.ConvertToText();
            return titre;
        }

        private async Task<string> GetUrl(HtmlNode nodeVideo, VideoViewModel video)
        {
            // Reads the same h3 first-child node that GetTitre uses, taking its href as the item
            // page address.
            string url = nodeVideo.Descendants("h3").FirstOrDefault().FirstChild.GetAttributeValue("href", "");

            HtmlDocument doc = await HtmlHelper.GetHtmlDocument(url);

            if (doc != null)
            {
                try
                {
                    string src = string.Empty;
                    var div = HtmlHelper.FindSubElementsWithAttribute(doc, "div", "class", "entry").FirstOrDefault();
                    if (div != null)
                    {
                        var frame = div.Descendants("iframe").FirstOrDefault();
                        if (frame != null)
                        {
                            src = frame.GetAttributeValue("src", "");

                            // Example: a src ending in "/embed/abc123?rel=0" gives the last '/'
                            // segment "abc123?rel=0", and the part before '?' gives "abc123";
                            // without a '?', the whole segment is kept.
                            if (src.Contains("youtube"))
                            {
                                string[] array = src.Split('/');

                                string id = array[array.Length - 1];

                                var split = id.Split('?');
                                if (split != null)
                                {
                                    id = split[0];
                                }

                                video.YoutubeId = id;
                            }
                        }
                        else
                        {
                            // An entry div without an iframe yields null, while a page without an
                            // entry div yields an empty string; FillVideos drops both.
                            return null;
                        }
                    }
                    else
                    {
                        src = string.Empty;
                    }
                    return src;
                }
                catch (Exception e)
                {
                    // Errors here are caught locally and recorded in ErrorMessage, so they never
                    // reach the per-item catch in FillVideos.
                    ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
                }
            }
            return null;
        }

    }
}
