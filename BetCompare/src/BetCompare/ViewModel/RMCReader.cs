/*
 * Downloads a fixed sports-betting tips page and turns each of its article elements into a
 * PronosticViewModel with a title, overline, tip text and HTML, odds and image URL. The async
 * GetPronos fetches the page through FillPronos, which parses it with the static
 * GetPronos(HtmlDocument) overload. FillPronos turns any failure into a null result and a French
 * message in ErrorMessage. GetPronosList is a blocking wrapper around the async path. Each field
 * is read by a small helper that searches the article's descendants for the first element with a
 * given tag, or a given tag and class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BetCompareModel.Html;
using HtmlAgilityPack;

namespace BetCompare.ViewModel
{
    public class RMCReader
    {
        public RMCReader()
        {

        }

        #region Public properties

        /// <summary>
        /// Only FillPronos writes this, on a failed fetch or a parse exception; it is not cleared
        /// by a later successful call, so test the returned collection for null.
        /// </summary>
        public string ErrorMessage { get; set; }
        #endregion


        #region Public methods

        /// <summary>
        /// Returns null when the page cannot be fetched or parsed, and ErrorMessage then says why.
        /// </summary>
        public async Task<ObservableCollection<PronosticViewModel>> GetPronos()
        {
            var url = "http://rmcsport.bfmtv.com/paris-sportifs/";
            var pronos = await FillPronos(url);
            return pronos;
        }

        /// <summary>
        /// Waits synchronously for the async download and parse, passes a null result through as
        /// null, and otherwise copies the items into a new list.
        /// </summary>
        public List<PronosticViewModel> GetPronosList()
        {

            var taskpronos = GetPronos();
            taskpronos.Wait();
            var pronos = taskpronos.Result;
            if (pronos == null)
                return null;
            return pronos.ToList();
        }
        #endregion

        #region private methods

        /// <summary>
        /// A null document means the fetch failed and gets the connection message. Any exception
        /// thrown while parsing is caught, and its message is appended to the support message.
        /// </summary>
        private async Task<ObservableCollection<PronosticViewModel>> FillPronos(string url)
        {
            var doc = await HtmlHelper.GetHtmlDocument(url);
            if (doc != null)
            {
                try
                {
                    var pronos = GetPronos(doc);
                    return pronos;

                }
                catch (Exception e)
                {
                    ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
                    return null;
                }
            }
            else
                ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
            return null;
        }

        /// <summary>
        /// An article is kept only when it has both a hidden-xs div and an h2; the remaining fields
        /// are read only for kept articles. The placeholder entry is added only when the page has
        /// no article elements at all. If every article lacks a title or a tip, the collection
        /// comes back empty.
        /// </summary>
        private static ObservableCollection<PronosticViewModel> GetPronos(HtmlDocument doc)
        {
            var pronos = new ObservableCollection<PronosticViewModel>();
            var nodesProno = HtmlHelper.FindSubElements(doc.DocumentNode, "article");
            foreach (var nodeProno in nodesProno)
            {
                var prono = new PronosticViewModel();
                prono.Pronostic = GetPronoAsHTML(nodeProno);
                // Set before the keep test and not part of it.
                prono.PronosticAsText = GetProno(nodeProno);
                prono.Titre = GetTitre(nodeProno);
                if (prono.Pronostic != null && prono.Titre != null)
                {
                    prono.Surtitre = GetSurtitre(nodeProno);
                    prono.Cote = GetCote(nodeProno);
                    prono.UrlImage = GetImage(nodeProno);
                    pronos.Add(prono);

                }

            }
            if (nodesProno.Count == 0)
            {
                var prono = new PronosticViewModel();
                prono.Pronostic = "Pas de pronostic aujourd'hui";
                prono.Titre = "Pas de pronostic aujourd'hui";
                prono.Surtitre = "Exceptionnellement";
                pronos.Add(prono);
            }
            return pronos;
        }



        /// <summary>
        /// First strong element anywhere in the article, or null when there is none.
        /// </summary>
        private static string GetSurtitre(HtmlNode nodeProno)
        {
            var node = HtmlHelper.FindSubElements(nodeProno, "strong").FirstOrDefault();
            if (node != null)
            { 
                return node.InnerText;
            }
            return null;
        }

        private static string GetTitre(HtmlNode nodeProno)
        {
            var node = HtmlHelper.FindSubElements(nodeProno, "h2").FirstOrDefault();
            if (node != null)
            { 
                // Only newline characters are removed; spaces and tabs around the heading text
                // stay.
                return node.InnerText.Replace("\n", string.Empty);
            }
            return null;
        }

        private static string GetImage(HtmlNode nodeProno)
        {
            // An article without an img element has no image.
            var node = HtmlHelper.FindSubElements(nodeProno, "img").FirstOrDefault();
            if (node != null)
            {
                // A missing src becomes an empty string, goes through HtmlHelper.ConvertToText and
                // is appended to the fixed page address. For example, "img/a.png" ends up as that
                // address followed by "img/a.png".
                return "http://rmcsport.bfmtv.com/paris-sportifs/" + HtmlHelper.ConvertToText(node.GetAttributeValue("src", ""));
            }
            return null;
        }

        private static string GetProno(HtmlNode nodeProno)
        {
            // Reads the same div as GetPronoAsHTML, but takes InnerText instead of InnerHtml. Both
            // strip the "Parier en ligne" label and trim the result.
            var node = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "div", "class", "hidden-xs").FirstOrDefault();
            if (node != null)
            {
                var prono = node.InnerText.Replace("Parier en ligne", "").Trim();
                return prono;
            }
            return null;
        }

        private static string GetPronoAsHTML(HtmlNode nodeProno)
        {
            var node = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "div", "class", "hidden-xs").FirstOrDefault();
            if (node != null)
            {
                var prono = node.InnerHtml.Replace("Parier en ligne", "").Trim();
                return prono;
            }
            return null;
        }

        private static string GetCote(HtmlNode nodeProno)
        {
            var node = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "span", "class", "mtn").FirstOrDefault();
            if (node != null)
            {
                // Asterisks are stripped, so "1.85*" becomes "1.85"; unlike the other helpers, a
                // missing span yields an empty string rather than null.
                string cote = node.InnerText.Replace("*", string.Empty);
                return cote;
            }
            return string.Empty;
        }

        /// <summary>
        /// Text of the first p element with class date-heure inside the article.
        /// </summary>
        private static string GetDate(HtmlNode nodeProno)
        {
            var node = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "date-heure").FirstOrDefault();
            var date = node.InnerText;
            return date;
        }
        #endregion
    }
}
