/*
 * Reads the day's match page from a layout where each div of class b2 anchors one match. Teams,
 * score, state and date are read from its siblings at fixed offsets. The championship name comes
 * from walking back from the anchor's parent to the nearest sibling whose text contains "Match en
 * direct", and the logo comes from the sibling just before that parent. GetMatchs and
 * GetMatchsGroup route through the async FillMatchs, which returns null and sets a French
 * ErrorMessage when the download or parsing fails.
 */
using PortableClassMVVMFramework.Helper;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BetCompareModel.Html;
using HtmlAgilityPack;

namespace BetCompare.ViewModel
{
    public class ResultatsDuJourReader
    {
        private const string _uriMatchsDuJour = "http://www.livefootball.fr/matchs-du-jour/";

        public string ErrorMessage { get; set; }

        public ResultatsDuJourReader()
        {
        }

        public async Task<ObservableCollection<MatchViewModel>> GetMatchs()
        {
            return await FillMatchs(_uriMatchsDuJour);
        }

        /// <summary>
        /// A failed load gives null here, not an empty group.
        /// </summary>
        public async Task<GroupCollectionViewModel<MatchViewModel>> GetMatchsGroup()
        {
            var matchs = await FillMatchs(_uriMatchsDuJour);

            if (matchs != null)
                    return new GroupCollectionViewModel<MatchViewModel>(matchs, "ChampionnatName");

            return null;
        }

        private async Task<ObservableCollection<MatchViewModel>> FillMatchs(string url)
        {
            HtmlDocument doc = await HtmlHelper.GetHtmlDocument(url);

            if (doc != null)
            {
                try
                {
                    return FillMatchs(doc);
                }
                catch (Exception e)
                {
                    ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
                }
            }
            else
            {
                ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
            }

            return null;
        }

        /// <summary>
        /// There is no per-row try, so an exception from any of the first 100 b2 divs aborts the
        /// whole list. The async overload turns that into a null result with an unexpected-error
        /// message.
        /// </summary>
        private ObservableCollection<MatchViewModel> FillMatchs(HtmlDocument doc)
        {
            var matchs = new ObservableCollection<MatchViewModel>();
            var nodes = HtmlHelper.FindSubElementsWithAttribute(doc, "div", "class", "b2");
            foreach (var node in nodes.Take(100))
            {
                var champNode = node.ParentNode.PreviousSibling;
                var champName = GetChampionnatName(champNode);
                if (IsDesiredChampionship(champName))
                {
                    champName = champName.Replace("�", "é");
                    var matchInfoDirect = new MatchViewModel(GetEquipeDomicile(node), GetEquipeExterieure(node), GetDate(node), champName);
                    matchInfoDirect.Score = GetScore(node);
                    matchInfoDirect.Etat = GetEtat(node);
                    matchInfoDirect.ChampionnatLogoSourcePath = GetChampionnatLogoUrl(champNode);
                    matchs.Add(matchInfoDirect);
                }
            }

            return matchs;
        }

        private bool IsDesiredChampionship(string champName)
        {
            return true;
        }

        /// <summary>
        /// Tests the starting node first, then steps back one sibling at a time; reaching the start
        /// of the list first makes PreviousSibling null and throws. The suffix is then cut, e.g.
        /// "Ligue 1 - Match en direct " becomes "Ligue 1 ".
        /// </summary>
        private static string GetChampionnatName(HtmlNode nodeChampionnat)
        {
            var currentName = nodeChampionnat.InnerText;
            var node = nodeChampionnat;
            while (!currentName.Contains("Match en direct"))
            {
                currentName = node.PreviousSibling.InnerText;
                node = node.PreviousSibling;
            }

            return currentName.Replace("- Match en direct ", "");
        }

        /// <summary>
        /// Needs a first child. It drops the leading character of src before joining it to the page
        /// address, or returns empty when src is absent.
        /// </summary>
        private static string GetChampionnatLogoUrl(HtmlNode nodeChampionnat)
        {
            HtmlAttribute champAttrLogo = nodeChampionnat.FirstChild.Attributes["src"];
            if (champAttrLogo != null)
            {
                var urlDuChamp = champAttrLogo.Value;
                return Path.Combine(_uriMatchsDuJour, urlDuChamp.Remove(0, 1));
            }

            return string.Empty;
        }

        private string GetScore(HtmlNode node)
        {
            // The score cell is two siblings after the b2 div.
            var html = node.NextSibling.NextSibling.InnerHtml;
            return BetCompareModel.Html.HtmlHelper.ConvertToText(html).Replace("�", "é");
        }

        /// <summary>
        /// Markers are tested in this order, so a cell holding both "live" and "Termin" reports "En
        /// cours". A cell matching none counts as upcoming.
        /// </summary>
        private string GetEtat(HtmlNode node)
        {
            var html = node.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerHtml;
            if (html.Contains("live"))
                return "En cours";
            if (html.Contains("match-direct"))
                return "A venir";
            if (html.Contains("status_annule"))
                return "Annulé";
            if (html.Contains("Cotes du match"))
                return "A venir";
            if (html.Contains("Termin"))
                return "Terminé";
            
            return "A venir";
        }

        private string GetEquipeExterieure(HtmlNode node)
        {
            // The away team is the first child of the fourth sibling after the div, whereas the
            // home team below is the div's own text.
            var html = node.NextSibling.NextSibling.NextSibling.NextSibling.FirstChild.InnerHtml;
            return BetCompareModel.Html.HtmlHelper.ConvertToText(html).Replace("�", "é");
        }
        private string GetEquipeDomicile(HtmlNode node)
        {
            var html = node.InnerText;
            return BetCompareModel.Html.HtmlHelper.ConvertToText(html).Replace("�", "é");
        }

        /// <summary>
        /// Returned as raw text, without the ConvertToText step the other fields get.
        /// </summary>
        private static string GetDate(HtmlNode node)
        {
            return node.PreviousSibling.PreviousSibling.InnerText;
        }

        /// <summary>
        /// Throws when no span with itemprop summary exists under the node.
        /// </summary>
        private static string GetMatchName(HtmlNode nodeProno)
        {
            var summary = BetCompareModel.Html.HtmlHelper.FindSubElementsWithAttribute(nodeProno, "span", "itemprop", "summary").FirstOrDefault();
            var matchName = summary.InnerText;
            return matchName;
        }
    }
}
