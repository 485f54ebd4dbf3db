/*
 * Downloads a live-odds page and turns it into matches grouped by competition, each match carrying
 * a single CoteViewModel with its home, draw and away odds. The HTML document is cached in a field
 * and fetched only while that field is still null, so one instance parses the same page on every
 * call. GetMatchsGroup fetches and then parses, putting a failure message into ErrorMessage
 * instead of throwing. GetMatchsGroupList wraps it synchronously. Parsing walks fixed sibling and
 * parent positions in the page markup. The remaining static helpers read single elements out of
 * prediction pages: titles, team names, logos, odds and dates.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BetCompareModel.Html;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BetCompare.ViewModel
{
    public class CotesDirectReader
    {
        private const string _coteurUrl = @"http://www.coteur.com/cote-live.php";

        private HtmlDocument _coteurMainHtmlDocument;

        /// <summary>
        /// Last date that GetDate parsed successfully; GetDate returns it again when a later parse
        /// fails.
        /// </summary>
        private string _dateValue;

        public CotesDirectReader()
        {
        }

        /// <summary>
        /// Holds only the most recent failure; a later failure overwrites it, and nothing here
        /// clears it after a successful run.
        /// </summary>
        public string ErrorMessage { get; set; }

        public List<GroupViewModel<IMatchViewModel>> GetMatchsGroupList()
        {
            Task<ObservableCollection<GroupViewModel<IMatchViewModel>>> task = GetMatchsGroup();
            // Blocks the calling thread until the fetch and parse finish; an exception escaping
            // the task surfaces here wrapped in an AggregateException.
            task.Wait();

            ObservableCollection<GroupViewModel<IMatchViewModel>> result = task.Result;
            if (result != null)
                return result.ToList();

            // A null result means the fetch or the parse failed, and the reason is in
            // ErrorMessage.
            return new List<GroupViewModel<IMatchViewModel>>();
        }

        public async Task<ObservableCollection<GroupViewModel<IMatchViewModel>>> GetMatchsGroup()
        {
            ObservableCollection<GroupViewModel<IMatchViewModel>> matchs = null;
            // The fetch must come first, because parsing reads the cached document; a null
            // document after the fetch is reported as a connection failure.
            await RetrieveCoteurMainHtmlDocument();

            if (_coteurMainHtmlDocument != null)
            {
                try
                {
                    matchs = GetInternalMatchsCoteur();
                }
                catch (Exception e)
                {
                    ErrorMessage = @"Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
                }
            }
            else
                ErrorMessage = @"Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";

            // Null whenever the page could not be fetched or the parse threw; per-match failures
            // are caught further down and still give a non-null collection.
            return matchs;
        }

        private async Task RetrieveCoteurMainHtmlDocument()
        {
            if (_coteurMainHtmlDocument == null)
            {
                _coteurMainHtmlDocument = await HtmlHelper.GetHtmlDocument(_coteurUrl);
            }
        }

        private ObservableCollection<GroupViewModel<IMatchViewModel>> GetInternalMatchsCoteur()
        {
            var result = new ObservableCollection<GroupViewModel<IMatchViewModel>>();

            // The cap is applied to anchors, not to successful matches, so anchors that fail to
            // parse still use up places among the 40.
            const int MAX_MATCHS_DISPLAYED = 40;
            var matchNameHtmlNodes = HtmlHelper.FindSubElementsWithAttribute(_coteurMainHtmlDocument, "a", "class", "renc");
            foreach (var matchNameHtmlNode in matchNameHtmlNodes.Take(MAX_MATCHS_DISPLAYED))
            {
                try
                {
                    // The odds row is reached by exact hops: up two parents, then two siblings
                    // forward. A change in page layout shifts every later lookup in this loop.
                    var cote = matchNameHtmlNode.ParentNode.ParentNode.NextSibling.NextSibling;
                    string group = HtmlHelper.ConvertToText(matchNameHtmlNode.ParentNode.Attributes["title"].Value).Trim();
                    // A linear search by name keeps groups in first-seen order; anchors under
                    // titles A, B, A give group A with two matches and group B with one.
                    var tournoiPariGroup = result.FirstOrDefault(mg => mg.GroupName == group);
                    if (tournoiPariGroup == null)
                    {
                        tournoiPariGroup = new GroupViewModel<IMatchViewModel> { GroupName = group };
                        // The group is added before the rest of the match is parsed, so a group
                        // whose only match later throws stays in the result with no children.
                        result.Add(tournoiPariGroup);
                    }

                    string matchName = HtmlHelper.ConvertToText(cote.InnerText).Trim();
                    // The anchor text is split on " - ", so a team name may contain a hyphen, and
                    // a missing separator throws on index 1.
                    string domicileName = matchNameHtmlNode.InnerHtml.Split(new[] { " - " }, StringSplitOptions.None)[0].Trim();
                    string exterieureName = matchNameHtmlNode.InnerHtml.Split(new[] { " - " }, StringSplitOptions.None)[1].Trim();
                    var hour = HtmlHelper.ConvertToText(matchNameHtmlNode.ParentNode.ParentNode.PreviousSibling.InnerText).Trim();
                    var srcImage = matchNameHtmlNode.ParentNode.ParentNode.FirstChild.Attributes["src"].Value;
                    // Strips a fixed URL prefix and suffix so that only the sport key is left; a
                    // src that does not match them is kept whole.
                    var sport = srcImage.Replace("http://www.coteur.com/images/sport/xicone_", "");
                    sport = sport.Replace(".png.pagespeed.ic.sOVrTPaqNt.png", "");

                    MatchViewModel newMatchViewModel = new MatchViewModel(domicileName, exterieureName,matchName);
                    FillCotesForMatch(cote, newMatchViewModel);

                    // Taken from the fifth sibling after the odds node, counted in raw nodes.
                    newMatchViewModel.IDFDJ = cote.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerText;

                    newMatchViewModel.Time = hour;
                    newMatchViewModel.SportName = sport;
                    newMatchViewModel.SportLogoSourcePath = srcImage;
                    tournoiPariGroup.Children.Add(newMatchViewModel);
                }
                catch (Exception e)
                {
                    // The failing match is dropped and the loop goes on with the next anchor; only
                    // the last message is kept.
                    ErrorMessage = e.Message;
                }
            }

            return result;
        }

        private static string GetProno(HtmlNode node)
        {
            // Only these three exact image sources give a result: "1", "N" or "2". Any other node
            // or source gives an empty string.
            if (node.Name == @"img")
            {
                var srcImage = node.Attributes["src"].Value;
                if (srcImage.Equals(@"http://www.coteur.com/images/parions-sport/20x16x1.gif.pagespeed.ic.h98fKebbXq.png"))
                {
                    return "1";
                }
                else if (
                srcImage.Equals(@"http://www.coteur.com/images/parions-sport/20x16xn.gif.pagespeed.ic.5v3HnS7yBH.png"))
                {
                    return "N";
                }
                else if (
                srcImage.Equals(@"http://www.coteur.com/images/parions-sport/20x16x2.gif.pagespeed.ic.40I67q8sFg.png"))
                {
                    return "2";
                }
            }
            return string.Empty;
        }

        private static void FillCotesForMatch(HtmlNode node, MatchViewModel newMatchViewModel)
        {
            try
            {
                // The home odds anchor is found by its title text. The draw and away cells then
                // follow at two-sibling steps from its parent cell.
                var cote_domicile = HtmlHelper.FindNextSiblingWithAttribute(node, @"a", "title", "Cliquez pour plus de détails");

                // Must run first, because it creates the only CoteViewModel in Cotes; the draw and
                // away steps fill Cotes' first entry and do nothing when the list is empty.
                AddCotesDomicile(newMatchViewModel, cote_domicile);

                var cote_td = cote_domicile.ParentNode.NextSibling.NextSibling;

                AddCotesNul(newMatchViewModel, cote_td);

                var cote_exterieur = cote_td.NextSibling.NextSibling;

                AddCotesExterieur(newMatchViewModel, cote_exterieur);

                // The prediction image is taken as the node after the first child of the cell that
                // follows the away odds; when that cell has no children the prediction is left
                // unset.
                var cote_prono = cote_exterieur.NextSibling.NextSibling.FirstChild;

                if (cote_prono != null)
                {
                    var imgProno = cote_prono.NextSibling;


                    newMatchViewModel.Prono = GetProno(imgProno);
                }

            }
            catch (Exception)
            {
                // Rethrows unchanged, so the per-match catch in GetInternalMatchsCoteur decides
                // what happens to the failure.
                throw;
            }
        }

        private static void AddCotesDomicile(MatchViewModel newMatchViewModel, HtmlNode node)
        {
            CoteViewModel newCoteViewModel = new CoteViewModel();
            newCoteViewModel.Match = newMatchViewModel;

            var cote = node.InnerText.Trim();
            // Parsed with the invariant culture, so "2.10" gives 2.1 on any device; empty or
            // non-numeric text throws FormatException and drops the whole match.
            newCoteViewModel.CoteDomicile = Convert.ToDouble(cote, CultureInfo.InvariantCulture);

            newMatchViewModel.Cotes.Add(newCoteViewModel);
        }

        private static void GetInfosSitePari(CoteViewModel cote, HtmlNode node)
        {
            var img = HtmlHelper.FindSubElements(node, "img").FirstOrDefault();
            if (img != null)
            {
                var urlLogo = img.Attributes["src"].Value;
                // Keeps the file name of the first img up to its first dot, for example
                // "img/logo/abc.png" gives "abc"; an element with no img leaves the site name and
                // logo unset.
                cote.NomSitePari = urlLogo.Split('/').Last().Split('.').First();
                cote.LogoUrlFromWeb = Path.Combine(@"http://www.coteur.com/", urlLogo);
            }
        }

        private static string GetNomSitePari(HtmlNode node)
        {
            var img = HtmlHelper.FindSubElements(node, "img").FirstOrDefault();
            if (img != null)
            {
                var urlLogo = img.Attributes["src"].Value;
                var htmlFile = urlLogo.Split('/').Last();
                // Same name rule as GetInfosSitePari, but returns an empty string when the node
                // has no img.
                return htmlFile.Split('.').First();
            }
            return string.Empty;
        }

        private static void AddCotesExterieur(MatchViewModel newMatchViewModel, HtmlNode node)
        {
            var cote = newMatchViewModel.Cotes.FirstOrDefault();
            if (cote != null)
            {
                cote.Match = newMatchViewModel;
                var coteExterieur = node.InnerText.Trim();
                // Unlike the draw odds, a parse failure here is not caught and drops the match.
                cote.CoteExterieur = Convert.ToDouble(coteExterieur, CultureInfo.InvariantCulture);
            }
        }

        private static void AddCotesNul(MatchViewModel newMatchViewModel, HtmlNode node)
        {
            var cote = newMatchViewModel.Cotes.FirstOrDefault();
            if (cote != null)
            {
                cote.Match = newMatchViewModel;

                var cote_nul = node.InnerText.Trim();
                try
                {
                    // A failed parse is ignored and CoteNul stays 0, which HasCoteNul and
                    // IsBestCoteNul treat as "no draw".
                    cote.CoteNul = Convert.ToDouble(cote_nul, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }
        }

        private static HtmlNode GetHtmlNodeDetail(string detailCote)
        {
            var posBeginTable = detailCote.IndexOf("<table");
            // Adding 8, the length of "</table>", includes the closing tag; with no "<table" in
            // the text the start is -1 and Substring throws.
            var posEndTable = detailCote.IndexOf("</table>") + 8;
            
            var innerHtml = detailCote.Substring(posBeginTable, posEndTable - posBeginTable);

            var node = HtmlNode.CreateNode(innerHtml);
            return node;
        }

        private static void FillInfosForEquipes(HtmlDocument docProno, string matchName, PronosticViewModel prono)
        {
            var equipeSeparatorIndex = matchName.IndexOf("\u00A0-\u00A0");
            var equipeDomicileName = matchName.Substring(0, equipeSeparatorIndex).Trim();
            var equipeExterieureName = matchName.Substring(equipeSeparatorIndex + 2, matchName.Length - equipeSeparatorIndex - 2).Trim();

            prono.EquipeDomicile = new EquipeViewModel(equipeDomicileName);
            prono.EquipeExterieure = new EquipeViewModel(equipeExterieureName);

        }

        private static void FillTitresForProno(HtmlDocument docProno, PronosticViewModel prono)
        {
            // GetPronoTitle returns null for a null document, and then this Replace throws.
            prono.Titre = GetPronoTitle(docProno).Replace("Mon pronostic", "Prono");

            var pronoTitre = prono.Titre.Trim();
            prono.Surtitre = prono.Match.Trim();
            // Example: "AB - Prono C" has "Prono" at 5, so pronoIndex is 4. TitreIntro is
            // Substring(0, 2), "AB", which drops the " - " separator. TitreConclusion is " Prono
            // C", which becomes "Notre prono C". A title without "Prono" makes the Substring calls
            // throw.
            var pronoIndex = pronoTitre.IndexOf("Prono") - 1;
            prono.TitreIntro = pronoTitre.Substring(0, pronoIndex - 2).Trim();
            prono.TitreConclusion = pronoTitre.Substring(pronoIndex, pronoTitre.Length - pronoIndex).Replace("Prono", "Notre prono").Trim();
        }

        private static string GetUrlLogoDomicile(HtmlDocument docProno)
        {
            var imgs = HtmlHelper.FindSubElementsWithAttribute(docProno.DocumentNode, "img", "width", "100");
            var img = imgs.FirstOrDefault();

            if (img != null)
            {
                var logoUrl = img.GetAttributeValue("src", string.Empty);
                return logoUrl;

            }
            return string.Empty;
        }

        private static string GetUrlLogoExterieure(HtmlDocument docProno)
        {
            var imgs = HtmlHelper.FindSubElementsWithAttribute(docProno.DocumentNode, "img", "width", "100");
            // Takes the third width-100 image, index 2, so at least three such images are needed;
            // fewer gives an empty string.
            if (imgs != null && imgs.Count > 2)
            {
                var img = imgs[2];
                var logoUrl = img.GetAttributeValue("src", "");
                return logoUrl;
            }
            return string.Empty;
        }

        private static string GetMatchName(HtmlNode nodeProno)
        {
            var div = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "div", "id", "LeftDiv1").FirstOrDefault();
            // The match name is read from the eighth raw child node of the LeftDiv1 div, counting
            // text nodes as well.
            var matchName = div.FirstChild.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerText;
            var result = HtmlHelper.ConvertToText(matchName.Replace("\n", "").Trim());
            return result;
        }

        private static string GetPronoTitle(HtmlDocument doc)
        {
            string result = null;
            if (doc != null)
            {
                var reviewNode =
                    HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "div", "id", "review")
                        .FirstOrDefault();
                var avgtext = reviewNode.PreviousSibling.InnerText;
                var spanNode = HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "span", "class", "bleu").FirstOrDefault();
                var teamname = spanNode.InnerText;
                // Joins the text just before the review div with the first "bleu" span's text,
                // separated by one space; a page missing either element throws.
                result = string.Format(@"{0} {1}", avgtext, teamname);
            }
            return result;
        }

        private static string GetPronostic(HtmlDocument doc)
        {
            if (doc != null)
            {
                var reviewNode =
                    HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "div", "id", "review")
                        .FirstOrDefault();

                if (reviewNode != null)
                {
                    // Returns the review text only; when there is no document or no review div,
                    // the result is an empty string, never null.
                    return HtmlHelper.ConvertToText(reviewNode.InnerText);
                }
            }
            return string.Empty;
        }

        private static async Task<HtmlDocument> GetPronoDoc(HtmlNode nodeProno)
        {
            var textVote = nodeProno.ParentNode.ParentNode;
            // Searches for the next anchor starting from the node before the grandparent, then
            // prefixes the site root to its relative href.
            var anchorToVote = HtmlHelper.FindNextElement(textVote.PreviousSibling, @"a");
            var href = anchorToVote.Attributes[@"href"].Value;
            var fullpathToProno = @"http://www.coteur.com/" + href;
            return await HtmlHelper.GetHtmlDocument(fullpathToProno);
        }

        private static string GetCote(HtmlNode nodeProno)
        {
            var node = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "cote").FirstOrDefault();
            return node.InnerText;
        }

        private string GetDate(HtmlNode nodeProno)
        {
            try
            {
                var dateNode = nodeProno.ParentNode.ParentNode.NextSibling.FirstChild.InnerText;

                // Parsed with French culture rules, then formatted as "dd/MM/yyyy - HH:mm" with a
                // literal " - " between date and time.
                var date = Convert.ToDateTime(dateNode, new CultureInfo(@"fr-FR"));
                _dateValue = date.ToString("dd/MM/yyyy - HH:mm");
                return _dateValue;
            }
            catch
            {
                // On any failure, including a missing node, returns the previous good value, which
                // is null until one parse has worked.
                return _dateValue;
            }
        }
    }
}
