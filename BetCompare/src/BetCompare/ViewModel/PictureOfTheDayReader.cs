/*
 * Fetches a web page, collects its images that carry a given class, and lets callers step forward
 * and back through their src URLs. GetPictureOfTheDayUrl must run first: it downloads the page,
 * fills _images and returns the entry at the current index. GetNext and GetPrevious only move that
 * index and reread the stored list, with no new download, so before a load they return an empty
 * string. Download or parse failures set ErrorMessage instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BetCompareModel.Html;

namespace BetCompare.ViewModel
{
    public class PictureOfTheDayReader
    {

        List<HtmlAgilityPack.HtmlNode> _images;
        /// <summary>
        /// Shared cursor moved by next and previous; it is never bounded itself, only reduced
        /// modulo the image count when read.
        /// </summary>
        int index = 1;
        string _uri = "https://www.pinterest.com/explore/funny-sports-pictures/";

        public PictureOfTheDayReader()
        {

        }

        public string ErrorMessage
        {
            get;
            set;
        }


        public async Task<string> GetPictureOfTheDayUrl()
        {
            return await GetPictureOfTheDayUrl(_uri);
        }

        public string GetNextPictureOfTheDayUrl()
        {
            index++;
            return GetImageUrl();
        }

        private string GetImageUrl()
        {
            if (_images != null && _images.Count > 0)
            {
                var count = _images.Count;
                // Wraps the rotating index over the count images.
                int i = index % count;
                if (index < 0)
                {
                    // A negative index is shifted by count before wrapping. For example, with
                    // count 10 and index -2, reverseIndex = 8 and i = 8 % 10 = 8.
                    int reverseIndex = count + index % count;
                    i = reverseIndex % count;
                }
                var url = _images[i].Attributes["src"].Value;
                return url;
            }
            return string.Empty;
        }

        public string GetPreviousPictureOfTheDayUrl()
        {
            index--;
            return GetImageUrl();
        }

        async Task<string> GetPictureOfTheDayUrl(string url)
        {
            try
            {
                var doc = await HtmlHelper.GetHtmlDocument(url);
                if (doc != null)
                {
                    return await GetPictureOfTheDayUrl(doc);
                }
                else
                {
                    ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
                }
            }
            catch (Exception e)
            {
                ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
            }
            // Null signals failure; ErrorMessage holds the reason.
            return null;
        }

        async Task<string> GetPictureOfTheDayUrl(HtmlAgilityPack.HtmlDocument doc)
        {
            // Replaces any earlier list but keeps index, so a reload can land on a different
            // image.
            _images = HtmlHelper.FindSubElementsWithAttribute(doc, "img", "class", "pinImg fullBleed");

            int count = _images.Count;

            if (count > 0)
            {
                // Starts at index, which is initially 1, so the second image is shown first.
                return GetImageUrl();
            }
            // An empty string, unlike null, means the page loaded but held no matching images.
            return string.Empty;
        }
    }
}
