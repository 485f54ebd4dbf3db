/*
 * Scrapes the cotes.fr home page into match view models for display. Each public GetMatchs variant
 * fetches the page through HtmlHelper. PronoList then walks each div child of the element with id
 * "inner1" and builds one MatchViewModel per block, using the HTML accessor methods. Failures are
 * not thrown to callers: a missing document or an exception from PronoList becomes a French
 * message in ErrorMessage, and the task yields null. One overload fills a new collection, and the
 * other adds into a collection the caller supplies.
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
	public class AffichesReader
	{
		/// <summary>
		/// Set when a fetch or parse fails and never cleared here, so it keeps the last error
		/// across calls.
		/// </summary>
		public string ErrorMessage { get; set; }

		public async Task<ObservableCollection<MatchViewModel>> GetMatchs()
		{
			var url = "http://www.cotes.fr/";
			return await FillMatchs(url);
		}

		/// <summary>
		/// Matches are added into affiches, and the awaited result is null on every path, so read
		/// the matches from affiches itself.
		/// </summary>
		public async Task<ObservableCollection<MatchViewModel>> GetMatchs(ObservableCollection<MatchViewModel> affiches)
		{
			var url = "http://www.cotes.fr/";
			return await FillMatchs(url, affiches);
		}

		/// <summary>
		/// Blocks the calling thread until the download and parse finish; when the fetch or parse
		/// fails, Result is null.
		/// </summary>
		public List<MatchViewModel> GetMatchsList()
		{
			var rawData = GetMatchs();
			rawData.Wait();

			return rawData.Result.ToList();
		}

		private async Task<ObservableCollection<MatchViewModel>> FillMatchs(string url,
			ObservableCollection<MatchViewModel> affiches)
		{
			var doc = await HtmlHelper.GetHtmlDocument(url);
			if (doc != null)
			{
				try
				{
					PronoList(doc, affiches);
				}
				catch (Exception e)
				{
					ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" +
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

		private async Task<ObservableCollection<MatchViewModel>> FillMatchs(string url)
		{
			var doc = await HtmlHelper.GetHtmlDocument(url);
			if (doc != null)
			{
				try
				{
					// Returns the new collection even when some or all blocks were skipped, so an
					// empty collection can mean no block parsed.
					var affiches = FillMatchs(doc);
					return affiches;
				}
				catch (Exception e)
				{
					ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" +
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

		private ObservableCollection<MatchViewModel> FillMatchs(HtmlDocument doc)
		{
			var matchs = new ObservableCollection<MatchViewModel>();
			PronoList(doc, matchs);
			return matchs;
		}

		private void PronoList(HtmlDocument doc, ObservableCollection<MatchViewModel> matchs)
		{
			// If no element has id "inner1", root is null and the next line throws; the caller's
			// catch turns that into ErrorMessage.
			var root = HtmlHelper.FindSubElementsWithAttribute(doc, "div", "id", "inner1").FirstOrDefault();

			var childs = new List<HtmlNode>(root.ChildNodes.Where(n => n.Name == "div"));
			// Each block is parsed inside its own try, so a block missing any expected sub-element
			// is skipped silently and the rest are still added.
			foreach (var child in childs)
			{
				try
				{
					string championnat = GetChampionnat(child);
					// Argument order matters for failures: the home team is read first, so text
					// without " - " throws there before the away team or date are read.
					var match = new MatchViewModel(GetEquipeDomicile(child), GetEquipeExterieure(child), GetDate(child),
						championnat);
					match.MeilleuresCotes = GetMeilleuresCotes(child);
					match.EquipeDomicile.UrlLogo = GetDomicileLogo(child);
					match.EquipeExterieure.UrlLogo = GetExterieureLogo(child);
					matchs.Add(match);
				}
				catch (Exception)
				{
				}
			}
		}

		#region HTML Accessors

		private string GetDomicileLogo(HtmlNode node)
		{
			var imgNode = HtmlHelper.FindSubElementsWithAttribute(node, "img", "class", "il").FirstOrDefault();

			var val = HtmlHelper.ConvertToText(imgNode.GetAttributeValue("src", ""));

			return "http://www.cotes.fr" + val;
		}

		private string GetExterieureLogo(HtmlNode node)
		{
			var imgNode = HtmlHelper.FindSubElementsWithAttribute(node, "img", "class", "ir").FirstOrDefault();

			var val = HtmlHelper.ConvertToText(imgNode.GetAttributeValue("src", ""));

			return "http://www.cotes.fr" + val;
		}

		private string GetMeilleuresCotes(HtmlNode node)
		{
			var div = HtmlHelper.FindSubElementsWithAttribute(node, "div", "class", "od").FirstOrDefault();
			return HtmlHelper.ConvertToText(div.InnerText);
		}

		private string GetChampionnat(HtmlNode node)
		{
			var div = HtmlHelper.FindSubElementsWithAttribute(node, "div", "class", "ms").FirstOrDefault();
			return HtmlHelper.ConvertToText(div.InnerText);
		}

		private string GetEquipeExterieure(HtmlNode node)
		{
			var div = HtmlHelper.FindSubElementsWithAttribute(node, "div", "class", "mn").FirstOrDefault();
			var val = div.InnerText;

			// The "mn" text holds both teams joined by " - "; for "Lyon - Nice", index is 4 and
			// Substring(7, 4) gives "Nice".
			var index = val.IndexOf(" - ");
			var equipe = val.Substring(index + 3, (val.Length - index - 3));
			return HtmlHelper.ConvertToText(equipe);
		}

		private string GetEquipeDomicile(HtmlNode node)
		{
			var div = HtmlHelper.FindSubElementsWithAttribute(node, "div", "class", "mn").FirstOrDefault();
			var val = div.InnerText;

			// For "Lyon - Nice", index is 4 and Substring(0, 4) gives "Lyon"; without " - " index
			// is -1 and Substring throws, which drops the block in PronoList.
			var index = val.IndexOf(" - ");
			var equipe = val.Substring(0, index);
			return HtmlHelper.ConvertToText(equipe);
		}

		private static string GetDate(HtmlNode node)
		{
			var div = HtmlHelper.FindSubElementsWithAttribute(node, "div", "class", "md").FirstOrDefault();
			var date = HtmlHelper.ConvertToText(div.InnerText);
			// Swaps each U+FFFD replacement character in the date text for "é".
			return date.Replace("�", "é");
		}

		private static string GetMatchName(HtmlNode nodeProno)
		{
			var span = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "span", "itemprop", "summary").FirstOrDefault();
			var nom = span.InnerText;

			return HtmlHelper.ConvertToText(nom);
		}

		#endregion
	}
}
