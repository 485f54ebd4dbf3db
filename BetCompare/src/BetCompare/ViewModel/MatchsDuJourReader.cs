/*
 * Downloads the day's match page, takes each table cell of class lm4 as one match, and reads the
 * teams, date, score and state from nodes at fixed parent and sibling offsets around it. The
 * result is a flat collection or one grouped by championship name. GetMatchs and GetMatchsGroup
 * both go through the async FillMatchs, which fetches the page and hands it to the synchronous
 * overload. On a failed download or an escaping exception they return null and leave a French text
 * in ErrorMessage, which this class never clears.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BetCompareModel.Html;
using HtmlAgilityPack;
using PortableClassMVVMFramework.Helper;

namespace BetCompare.ViewModel
{
    public class MatchsDuJourReader
    {
        private const string _uriMatchsDuJour = "http://www.livefootball.fr/matchs-du-jour/";

        /// <summary>
        /// Holds the text of the last failed load; a later successful load leaves it unchanged.
        /// </summary>
        public string ErrorMessage { get; set; }
        public MatchsDuJourReader()
        {
        }

        public async Task<ObservableCollection<MatchViewModel>> GetMatchs()
        {
            return await FillMatchs(_uriMatchsDuJour);
        }

        /// <summary>
        /// Groups on the property named ChampionnatName; a failed load is passed through as null
        /// rather than as an empty group.
        /// </summary>
        public async Task<GroupCollectionViewModel<MatchViewModel>> GetMatchsGroup()
        {
            var matchs = await FillMatchs(_uriMatchsDuJour);
            if (matchs != null)
                return new GroupCollectionViewModel<MatchViewModel>(matchs, "ChampionnatName");

            return null;
        }

        /// <summary>
        /// A null document is reported as a connection problem, while an exception thrown during
        /// parsing becomes an unexpected-error message ending with e.Message; both paths return
        /// null.
        /// </summary>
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
        /// Scans at most the first 100 lm4 cells. A row whose view model, score or state lookup
        /// throws is dropped silently. Only an exception from GetChampionnatName escapes to the
        /// caller.
        /// </summary>
        private ObservableCollection<MatchViewModel> FillMatchs(HtmlDocument doc)
        {
            var matchs = new ObservableCollection<MatchViewModel>();
            var nodes = HtmlHelper.FindSubElementsWithAttribute(doc, "td", "class", "lm4");
            foreach (var node in nodes.Take(100))
            {
                var champName = GetChampionnatName(node);
                if (IsDesiredChampionship(champName))
                {
                    try
                    {
                        champName = champName.Replace("�", "é");
                        var matchInfoDirect = new MatchViewModel(GetEquipeDomicile(node), GetEquipeExterieure(node), GetDate(node), champName);
                        matchInfoDirect.Score = GetScore(node);
                        matchInfoDirect.Etat = GetEtat(node);

                        matchs.Add(matchInfoDirect);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return matchs;
        }

        /// <summary>
        /// Accepts every name, so every row found is kept.
        /// </summary>
        private bool IsDesiredChampionship(string champName)
        {
            return true;
        }

        /// <summary>
        /// Goes up two parents, back two siblings, then to the first child; any null link in this
        /// chain throws outside the per-row try.
        /// </summary>
        private static string GetChampionnatName(HtmlNode nodeChampionnat)
        {
            return nodeChampionnat.ParentNode.ParentNode.PreviousSibling.PreviousSibling.FirstChild.InnerText.Trim();
        }

        /// <summary>
        /// Drops the first character of src (e.g. "/logo.png" becomes "logo.png") before joining it
        /// to the page address; with no src it returns an empty string.
        /// </summary>
        private static string GetChampionnatLogoUrl(HtmlNode nodeChampionnat)
        {
            HtmlAttribute champAttrLogo = nodeChampionnat.FirstChild.Attributes["src"];
            if (champAttrLogo != null)
            {
                var urlDuChamp = champAttrLogo.Value;
                return System.IO.Path.Combine(_uriMatchsDuJour, urlDuChamp.Remove(0, 1));
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the cell's own text, or if that is empty, the first lm3_score span in the element
        /// two siblings back. With no such span, FirstOrDefault gives null and the access throws,
        /// dropping the row.
        /// </summary>
        private string GetScore(HtmlNode node)
        {
            var score = node.InnerText;
            if (string.IsNullOrEmpty(score))
            {
                var nodeParent = node.PreviousSibling.PreviousSibling;
                var nodes = BetCompareModel.Html.HtmlHelper.FindSubElementsWithAttribute(nodeParent, "span", "class", "lm3_score");
                score = nodes.FirstOrDefault().InnerText;
            }

            return BetCompareModel.Html.HtmlHelper.ConvertToText(score);
        }

        private string GetEtat(HtmlNode node)
        {
            // The state cell is four siblings before "lm4". Text such as "Pariez" or a bare &nbsp;
            // means the match has not started; any other cell content is returned as the state.
            var etat = node.PreviousSibling.PreviousSibling.PreviousSibling.PreviousSibling.InnerHtml.Replace("�", "é");
            // Contains is case-sensitive, so only these exact spellings map to "A venir".
            if (etat.Contains("Pariez") || etat.Contains("&nbsp;"))
                return "A venir";

            return etat;
        }

        /// <summary>
        /// Reads the first lm3_eq2 span two siblings back and removes every "1", e.g. "Lyon 1"
        /// becomes "Lyon ". Any failure gives null, so the match is still built with a null team.
        /// </summary>
        private string GetEquipeExterieure(HtmlNode node)
        {
            try
            {
                var nodeParent = node.PreviousSibling.PreviousSibling;
                var nodes = BetCompareModel.Html.HtmlHelper.FindSubElementsWithAttribute(nodeParent, "span", "class", "lm3_eq2");
                var divEq = nodes.FirstOrDefault();
                return divEq.InnerText.Replace("�", "é").Replace("1", "");
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Same lookup as GetEquipeExterieure but on the lm3_eq1 span, with the same
        /// null-on-failure result.
        /// </summary>
        private string GetEquipeDomicile(HtmlNode node)
        {
            try
            {
                var nodeParent = node.PreviousSibling.PreviousSibling;
                var nodes = BetCompareModel.Html.HtmlHelper.FindSubElementsWithAttribute(nodeParent, "span", "class", "lm3_eq1");
                var divEq = nodes.FirstOrDefault();
                return divEq.InnerText.Replace("�", "é").Replace("1", "");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks back through earlier siblings for the lm1 td via FindPreviousSiblingWithAttribute;
        /// any exception yields a null date instead of dropping the row.
        /// </summary>
        private static string GetDate(HtmlNode node)
        {
            try
            {
                var nodeParent = BetCompareModel.Html.HtmlHelper.FindPreviousSiblingWithAttribute(node, "td", "class", "lm1");
                return BetCompareModel.Html.HtmlHelper.ConvertToText(nodeParent.InnerText);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the text of the first span whose itemprop is summary, and throws when there is
        /// none.
        /// </summary>
        private static string GetMatchName(HtmlNode nodeProno)
        {
            var summary = BetCompareModel.Html.HtmlHelper.FindSubElementsWithAttribute(nodeProno, "span", "itemprop", "summary").FirstOrDefault();
            var matchName = summary.InnerText;
            return matchName;
        }
    }
}
