/*
 * Scrapes one page and turns each direct child div of its first gkMain div into a VideoViewModel.
 * The title comes from the first span and the URL from the first iframe src. Parsing is
 * synchronous and has no per-entry try. Any exception while building the list reaches the catch in
 * FillVideos(url), which sets ErrorMessage and returns null for the whole list. Entries are added
 * without filtering, so a title may be null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BetCompareModel.Html;
using HtmlAgilityPack;

namespace BetCompare.ViewModel
{
    public class TopReader
    {
        public string ErrorMessage { get; set; }

        public async Task<ObservableCollection<VideoViewModel>> GetVideos()
        {
            string url = "http://goal-best.com/";
            return await FillVideos(url);
        }

        private async Task<ObservableCollection<VideoViewModel>> FillVideos(string url)
        {
            try
            {
                var doc = await HtmlHelper.GetHtmlDocument(url);
                if (doc != null)
                {
                    // The parse runs inside this try, so exceptions it throws are caught below.
                    return FillVideos(doc);
                }
                ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
            }
            catch (Exception e)
            {
                ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
            }
            return null;
        }

        private ObservableCollection<VideoViewModel> FillVideos(HtmlDocument doc)
        {
            ObservableCollection<VideoViewModel> result = new ObservableCollection<VideoViewModel>();

            HtmlNode main = doc.FindSubElementsWithAttribute("div", "class", "gkMain").FirstOrDefault();
            // Elements returns only direct children, so divs nested deeper are not treated as
            // separate entries.
            var nodes = main.Elements("div");
            foreach (var node in nodes)
            {
                VideoViewModel video = new VideoViewModel();
                video.Titre = GetTitre(node);
                video.VideoUrl = GetUrl(node);

                result.Add(video);
            }
            return result;
        }

        private static string GetSurtitre(HtmlNode nodeProno)
        {
            HtmlNode titreNode = nodeProno.FindSubElementsWithAttribute("h2", "class", "surtitre").FirstOrDefault();
            // Takes the text of the first h2 with class surtitre and upper-cases it.
            string titre= titreNode.InnerText.ToUpper();
            return titre;
        }

        private static string GetTitre(HtmlNode nodeVideo)
        {
            HtmlNode titreNode = nodeVideo.Descendants("span").FirstOrDefault();
            if (titreNode != null)
            {
                return ConvertTitre(titreNode);
            }
            // A null title still yields an entry, since FillVideos adds every video.
            return null;
        }

        /// <summary>
        /// Checks run in order and the first match wins, e.g. text containing both "Top Goals" and
        /// "Top Assists" gets the goals label; unmatched text is returned unchanged.
        /// </summary>
        private static string ConvertTitre(HtmlNode titreNode)
        {
            string titre = titreNode.InnerText;
            if (titre.Contains("Top Goals"))
            {
                return "Top Buts de la semaine";
            }
            if (titre.Contains("Top Assists"))
            {
                return "Top Passes de la semaine";
            }
            if (titre.Contains("Top Saves"))
            {
                return "Top Arrêts de la semaine";
            }
            return titre;
        }

        private static string GetUrl(HtmlNode nodeVideo)
        {
            // An iframe without a src yields an empty string.
            string url = nodeVideo.Descendants("iframe").FirstOrDefault().GetAttributeValue("src","");
            return url;
        }

        private static string GetProno(HtmlNode nodeProno)
        {
            var divDescProno = nodeProno.FindSubElementsWithAttribute("div", "class", "desc").FirstOrDefault();

            if (divDescProno != null)
            {
                return divDescProno.InnerText;
            }
            // Returns null when no desc div exists.
            return null;
        }

        private static string GetCote(HtmlNode nodeProno)
        {
            HtmlNode spanCoteNode = nodeProno.FindSubElementsWithAttribute("span", "class", "mtn").FirstOrDefault();
            // Strips every asterisk, e.g. "1.85*" becomes "1.85".
            string cote = spanCoteNode.InnerText.Replace("*", string.Empty);
            return cote;
        }

        private static string GetDate(HtmlNode nodeProno)
        {
            HtmlNode dateNode = nodeProno.FindSubElementsWithAttribute("p", "class", "date-heure").FirstOrDefault();
            // The text is returned as found, with no date parsing.
            string result = dateNode.InnerText;
            return result;
        }
    }
}
