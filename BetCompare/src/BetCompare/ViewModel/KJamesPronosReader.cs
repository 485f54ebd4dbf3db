/*
 * Scrapes a tips web page into a collection of PronosticViewModel items for display.
 * GetPronosKJames passes a fixed address to the async FillPronos, which downloads the page through
 * HtmlHelper and hands the parsed document to the synchronous FillPronos overload. That overload
 * walks the tip blocks and calls one small extractor per field. A failure comes back as a null
 * collection, with the reason left in ErrorMessage for the caller to read after the await.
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
    public class KJamesPronosReader
    {
        /// <summary>
        /// Rempli la collection avec les pronos de KJAmespronos
        /// Si une erreur se produit, la propriete ErrorMessage est rempli
        /// </summary>
        /// <returns>Collection de pronostics, null en cas d'erreur</returns>
        public async Task<ObservableCollection<PronosticViewModel>> GetPronosKJames()
        {
            string url = "http://www.kjamespronos.fr";


            // The result is passed through unchanged, so a null collection means ErrorMessage was
            // set during this call.
            ObservableCollection<PronosticViewModel> pronos = await FillPronos(url);

            return pronos;
        }
        /// <summary>
        /// Rempli la collection de pronostics
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        async private Task<ObservableCollection<PronosticViewModel>> FillPronos(string url)
        {
            // A null document counts as a connection failure, and parsing is attempted only on a
            // non-null document.
            HtmlDocument doc = await HtmlHelper.GetHtmlDocument(url);
            if (doc != null)
            {
                // Any exception thrown while reading the page is caught here. That includes a
                // NullReferenceException when a tip block lacks one of the expected paragraph
                // classes, so one malformed block discards the whole list instead of giving
                // partial results.
                try
                {
                    ObservableCollection<PronosticViewModel> pronos = FillPronos(doc);

                    return pronos;
                }
                catch (Exception e)
                {
                    ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
                }
            }
            else
                ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";

            // Reached only on failure, after one of the branches above has set ErrorMessage. A
            // successful call does not reset ErrorMessage, so test the returned value rather than
            // the message.
            return null;
        }
        /// <summary>
        /// Rempli la collection des pronos
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private ObservableCollection<PronosticViewModel> FillPronos(HtmlDocument doc)
        {
            ObservableCollection<PronosticViewModel> pronos = new ObservableCollection<PronosticViewModel>();
            // Selects the tip blocks. Each extractor below searches only inside the block it is
            // given, so one block yields one PronosticViewModel.
            List<HtmlNode> pronoNodes = HtmlHelper.FindSubElementsWithAttribute(doc, "div", "class", "pronos");
            // At most the first ten blocks are used, in document order. With no blocks, an empty
            // collection is returned, not null.
            foreach (HtmlNode nodeProno in pronoNodes.Take(10))
            {
                string equipeDomicile = GetEquipeDomicile(nodeProno);
                string equipeExterieure = GetEquipeExterieure(nodeProno);
                // For example, home "Lyon" and away "Nice" give the match label "Lyon - Nice".
                string match = equipeDomicile + " - " + equipeExterieure;
                PronosticViewModel pronostic = new PronosticViewModel(
                    match,
                    GetProno(nodeProno),
                    GetCote(nodeProno), GetDate(nodeProno),
                    equipeDomicile, equipeExterieure
                    );
                // The six-argument constructor creates both EquipeViewModel instances, and these
                // logo assignments depend on that; the four-argument constructor would leave them
                // null.
                pronostic.EquipeDomicile.UrlLogo = GetDomicileLogo(nodeProno);

                pronostic.EquipeExterieure.UrlLogo = GetExterieureLogo(nodeProno);
                pronostic.ResultatImage = GetResultatImagePath(nodeProno);
                pronos.Add(pronostic);
            }
            return pronos;
        }

        private string GetResultatImagePath(HtmlNode node)
        {
            // The result paragraph is expected two siblings after the tip div, since the sibling
            // in between is usually a whitespace text node. If either sibling is missing, the
            // access throws and FillPronos turns that into ErrorMessage.
            HtmlNode resultatNode = node.NextSibling.NextSibling;
            if (resultatNode.Name == "p")
                return HtmlHelper.FindSubElements(resultatNode, "img").FirstOrDefault()?.GetAttributeValue("src", "") ?? string.Empty;
            return string.Empty;
        }

        private string GetExterieureLogo(HtmlNode node)
        {
            var exLogoNode = HtmlHelper.FindSubElementsWithAttribute(node, "p", "class", "logo-ext").FirstOrDefault();
            // Reads src from the paragraph's first child node, so the img must come first. If that
            // child is a text node, GetAttributeValue returns the empty default. A missing
            // paragraph throws.
            return exLogoNode.FirstChild.GetAttributeValue("src", "");
        }

        private string GetDomicileLogo(HtmlNode node)
        {
            var domLogoNode = HtmlHelper.FindSubElementsWithAttribute(node, "p", "class", "logo-dom").FirstOrDefault();
            // Same rule as the away logo: the first child's src, or empty when that child has no
            // src attribute.
            return domLogoNode.FirstChild.GetAttributeValue("src", "");
        }

        private string GetEquipeExterieure(HtmlNode nodeProno)
        {
            var equipeExtNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "equipe-ext").FirstOrDefault();
            // InnerText is used without trimming, so whitespace from the markup ends up in the
            // team name and in the match label.
            return equipeExtNode.InnerText;
        }

        private string GetEquipeDomicile(HtmlNode node)
        {
            var equipeDomNode = HtmlHelper.FindSubElementsWithAttribute(node, "p", "class", "equipe-dom").FirstOrDefault();
            return equipeDomNode.InnerText;
        }
        #region
        private static string GetMatchName(HtmlNode nodeProno)
        {
            var equipeDomNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "equipe-dom").FirstOrDefault();
            var equipeExNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "equipe-ext").FirstOrDefault();
            string match = equipeDomNode.InnerText + " - " + equipeExNode.InnerText;
            return match;
        }

        private static string GetProno(HtmlNode nodeProno)
        {
            var pronoNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "pronostic").FirstOrDefault();
            string prono = pronoNode.InnerText;
            // Strips the label, so "Pronostic : 1X" becomes " 1X", keeping the leading space
            // because nothing trims it. A label with different spacing is left in place.
            prono = prono.Replace("Pronostic :", "");
            return prono;
        }

        private static string GetCote(HtmlNode nodeProno)
        {
            var cotesNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "cote").FirstOrDefault();
            // The odds stay raw text and are never parsed into a number, so whatever format the
            // page uses passes through unchanged.
            string cote = cotesNode.InnerText;
            return cote;
        }

        private static string GetDate(HtmlNode nodeProno)
        {
            var dateNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "date-heure").FirstOrDefault();
            // The date and time also stay raw text; no parsing happens, so no culture or format
            // error can arise here.
            string date = dateNode.InnerText;
            return date;
        }
        #endregion
        /// <summary>
        /// Set only when a load fails; read it after GetPronosKJames returns null.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
