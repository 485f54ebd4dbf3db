/*
 * Scrapes a sports tips web page into PronosticViewModel items. GetPronos loads the main page once
 * and keeps it in a field. GetInternalPronos then walks each div with class pronos-foot and reads
 * the date, match name and title from that block. When the block links to a detail page, it
 * downloads that page for the tip text. Team names come from splitting the match name on " - ",
 * and any exception raised while building the items becomes a French message in ErrorMessage and a
 * null result, which the blocking GetPronosList turns into an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BetCompare.ViewModel;
using System.Collections.ObjectModel;
using HtmlAgilityPack;
using BetCompareModel.Html;

namespace BetCompare.ViewModel
{
    public class SosPronosReader
    {
        private const string _sosUrl = "http://www.sospronostics.com/pronostics-sportifs.htm";
        /// <summary>
        /// Set by the first successful load and then reused, so later calls on the same reader
        /// parse the same page again instead of fetching it anew; while it stays null, each call
        /// retries the download.
        /// </summary>
        private HtmlDocument _sosMainHtmlDocument;

        /// <summary>
        /// Written only on failure by GetPronos; nothing in this class clears it, so it may still
        /// hold the text of an earlier failure.
        /// </summary>
        public string ErrorMessage { get; set; }

       
        public SosPronosReader()
        {
        }

        /// <summary>
        /// Waits on GetPronos, blocking the calling thread until it finishes, and maps a null
        /// result to an empty list, so callers see failure only through ErrorMessage; an exception
        /// that escapes GetPronos reaches the caller wrapped in an AggregateException by Wait.
        /// </summary>
        public List<PronosticViewModel> GetPronosList()
        {
            Task<ObservableCollection<PronosticViewModel>> task = GetPronos();
            task.Wait();
            var result = task.Result;
            if (result != null)
            {
                return result.ToList();
            }
            else
            {
                return new List<PronosticViewModel>();
            }
        }
        
        /// <summary>
        /// Only exceptions from GetInternalPronos are caught here; a page still null after loading
        /// gives the connection message instead, and both failure paths return null.
        /// </summary>
        public async Task<ObservableCollection<PronosticViewModel>> GetPronos()
        {
            await RetrieveSosMainHtmlDocument();
            
            if (_sosMainHtmlDocument != null)
            {
                try
                {
                    var result = await GetInternalPronos();
                    return result;
                }
                catch (Exception e)
                {
                    ErrorMessage =
                        "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" +
                        e.Message;
                }
            }
            else
            {
                ErrorMessage =
                    "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
            }

            return null;
        }

        private async Task RetrieveSosMainHtmlDocument()
        {
            if (_sosMainHtmlDocument == null)
            {
                _sosMainHtmlDocument = await HtmlHelper.GetHtmlDocument(_sosUrl);
            }
        }

        /// <summary>
        /// Items are added in page order, one per pronos-foot block whose match name is found, and
        /// detail pages are awaited one after another rather than in parallel.
        /// </summary>
        private async Task<ObservableCollection<PronosticViewModel>> GetInternalPronos()
        {
            var result = new ObservableCollection<PronosticViewModel>();
            var prognosticDivList = HtmlHelper.FindSubElementsWithAttribute(_sosMainHtmlDocument, "div", "class", "pronos-foot");

            foreach (var nodeProno in prognosticDivList)
            {
                string matchDate = GetDate(nodeProno);
                string pronostic = string.Empty;
                var equipes = GetMatchName(nodeProno);
                if (equipes != null)
                {
                    HtmlDocument doc = null;
                    PronosticViewModel prono = null;
                    // Only tips whose HTML contains the "Le prono en détails" link and whose team
                    // name is a link get a detail page download and tip text; the others keep an
                    // empty tip text.
                    if (HasPronoDetails(nodeProno))
                    {
                        doc = await GetPronoDoc(nodeProno);
                        pronostic = GetPronostic(doc);
                        prono = new PronosticViewModel(equipes, pronostic, null, matchDate);
                        FillInfosForEquipes(doc, equipes, prono);
                    }
                    else
                    {
                        prono = new PronosticViewModel(equipes, pronostic, null, matchDate);
                        FillInfosForEquipesWithoutDetails(equipes, prono);
                    }

                    FillTitresForProno(nodeProno, prono);
                    result.Add(prono);
                }
            }

            // When no block yields an item, a single placeholder with texts but no teams or date
            // is returned, so a successful result is never empty.
            if (result.Count == 0)
            {
                var prono = new PronosticViewModel()
                            {
                                Pronostic = "Pas de pronostic aujourd'hui",
                                Titre = "Pas de pronostic aujourd'hui",
                                Surtitre = "Exceptionnellement"
                            };
                result.Add(prono);
            }
            return result;
        }

        private bool HasPronoDetails(HtmlNode node)
        {
            // Plain substring test on the block's whole HTML, so the accented text must match
            // exactly, case included.
            return node.OuterHtml.Contains("Le prono en détails");
        }

        private static void FillInfosForEquipes(HtmlDocument docProno, string matchName, PronosticViewModel prono)
        {
            // Splits on the first " - ": for "Lyon - Paris" the index is 4, giving "Lyon" and,
            // from index 6, " Paris" trimmed to "Paris"; a name without the separator gives -1,
            // Substring throws, and GetPronos reports it as an unexpected error.
            var indexOfSeparator = matchName.IndexOf(" - ");
            string domicile = matchName.Substring(0, indexOfSeparator).Trim();
            string exterieur = matchName.Substring(indexOfSeparator + 2, matchName.Length - indexOfSeparator - 2).Trim();
            prono.EquipeDomicile = new EquipeViewModel(domicile);
            prono.EquipeExterieure = new EquipeViewModel(exterieur);
        }

        private void FillInfosForEquipesWithoutDetails(string matchName, PronosticViewModel prono)
        {
            // Same split as FillInfosForEquipes, used when no detail page was read.
            var indexOfSeparator = matchName.IndexOf(" - ");
            string domicile = matchName.Substring(0, indexOfSeparator).Trim();
            string exterieur = matchName.Substring(indexOfSeparator + 2, matchName.Length - indexOfSeparator - 2).Trim();
            prono.EquipeDomicile = new EquipeViewModel(domicile);
            prono.EquipeExterieure = new EquipeViewModel(exterieur);
        }

        private static void FillTitresForProno(HtmlNode nodeProno, PronosticViewModel prono)
        {
            var pronoTitle = GetPronoTitle(nodeProno);
            // GetPronoTitle returns null when the block has no strong element with classes bleu
            // font14; Trim then throws and the whole list fails through GetPronos. The prefixed
            // title also serves as the conclusion title.
            string titre = pronoTitle.Trim().Insert(0, "Prono : ");
            prono.Titre = titre;
            // Match is read only after the constructor and the team setters have run on this view
            // model.
            prono.Surtitre = prono.Match.Trim();
            prono.TitreIntro = prono.Surtitre;
            prono.TitreConclusion = titre;
        }

        private static string GetUrlLogoDomicile(HtmlDocument docProno)
        {
            // Returns the src attribute of the first div with class infos-logo1, or an empty
            // string when there is no such div or it has no src.
            var elem = HtmlHelper.FindSubElementsWithAttribute(docProno.DocumentNode, "div", "class", "infos-logo1").FirstOrDefault();
            if (elem != null)
            {
                string urlImgDomicile = elem.GetAttributeValue("src", string.Empty);
                return urlImgDomicile;

            }
            return string.Empty;
        }

        private static string GetUrlLogoExterieure(HtmlDocument docProno)
        {
            // The index picks the second div with class infos-match-compet2; its src is returned,
            // or an empty string when the attribute is missing.
            var elem = HtmlHelper.FindSubElementsWithAttribute(docProno.DocumentNode, "div", "class", "infos-match-compet2")[1];
            if (elem != null)
            {
                string urlImgExterieure = elem.GetAttributeValue("src", string.Empty);
                return urlImgExterieure;
            }
            return string.Empty;
        }

        private static string GetMatchName(HtmlNode nodeProno)
        {
            // The text of the first link with class fort bleu, such as "Lyon - Paris", becomes the
            // match name that the team split expects to contain " - ".
            var linkNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "a", "class", "fort bleu").FirstOrDefault();
            string match = null;
            if (linkNode != null)
            {
                match = linkNode.InnerText;
            }
            else
            {
                // Falls back to a font element when no link is present; if neither exists the name
                // stays null and the caller skips the tip.
                var fontNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "font", "class", "fort bleu").FirstOrDefault();
                match = fontNode?.InnerText;
            }
            return match;
        }

        private static string GetPronoTitle(HtmlNode nodeProno)
        {
            string title = null;
            if (nodeProno != null)
            {
                // Returns the inner text of the first strong element with classes bleu font14, or
                // null when the node or that element is missing.
                var titleNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "strong", "class", "bleu font14").FirstOrDefault();
                if (titleNode != null)
                {
                    title = titleNode.InnerText;
                }
            }

            return title;
        }

        private static string GetPronostic(HtmlDocument doc)
        {
            if (doc != null)
            {
                var pronoCorp = HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "div", "class", "pronos-liste").FirstOrDefault();

                if (pronoCorp != null)
                {
                    // Drops the first four and last four child nodes, text nodes included, before
                    // the text is read. This changes the downloaded detail document and needs at
                    // least eight children, or FirstChild or LastChild is null and Remove throws.
                    pronoCorp.FirstChild.Remove();
                    pronoCorp.FirstChild.Remove();
                    pronoCorp.FirstChild.Remove();
                    pronoCorp.FirstChild.Remove();

                    pronoCorp.LastChild.Remove();
                    pronoCorp.LastChild.Remove();
                    pronoCorp.LastChild.Remove();
                    pronoCorp.LastChild.Remove();

                    // Removes whitespace-only lines with their line breaks, then tabs, then
                    // shrinks runs of four or more spaces to three, and each three-space run
                    // starts a new line. For A, six spaces, B, the loop gives five, four, then
                    // three spaces, and the result is A, a line break, three spaces, B.
                    string pronostic = Regex.Replace(pronoCorp.InnerText, @"^\s+$[\r\n]*", "", RegexOptions.Multiline).Trim();
                    pronostic = pronostic.Replace("\t", string.Empty);
                    while (pronostic.Contains("    ")) pronostic = pronostic.Replace("    ", "   ");
                    pronostic = pronostic.Replace("   ", "\n   ");
                    return pronostic;
                }
            }

            return string.Empty;
        }

        private static async Task<HtmlDocument> GetPronoDoc(HtmlNode nodeProno)
        {
            var elem = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "a", "class", "fort bleu").FirstOrDefault();
            // Uses the same link that GetMatchName reads, so its href is taken as the detail page
            // address; a name in a font element has no link, and then no detail page is read.
            if (elem == null)
            {
                return null;
            }
            // Throws when the link has no href attribute, since the indexer then yields null.
            var urlProno = elem.Attributes["href"].Value;
            var docProno = await HtmlHelper.GetHtmlDocument(urlProno);
            return docProno;
        }

        private static string GetDate(HtmlNode nodeProno)
        {
            var dateBrute = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "div", "class", "infos-date bleu").FirstOrDefault();
            // The date div must exist and hold text like "25/12/23 20H45". Every H becomes a
            // colon, giving "25/12/23 20:45", which is parsed with the invariant culture and
            // written as "25/12/2023 - 20:45". Any other layout makes ParseExact throw a
            // FormatException.
            string matchDate = dateBrute.InnerText.Trim().Replace('H', ':');
            return DateTime.ParseExact(matchDate, "dd/MM/yy HH:mm", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy - HH:mm");
        }
    }
}
