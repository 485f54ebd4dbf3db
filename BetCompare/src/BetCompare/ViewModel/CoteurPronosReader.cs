/*
 * Scrapes two fixed web pages into view models: a tips page becomes a list of PronosticViewModel,
 * and a matches page becomes MatchViewModel items grouped by competition title. Each public async
 * method first fetches its page through HtmlHelper and caches the HtmlDocument in a field, so
 * later calls on the same instance reuse it. A private parser then reaches each value by fixed
 * parent and sibling hops from an anchor. Parsing errors are caught and stored in ErrorMessage.
 * The synchronous wrappers block on the async methods and turn a null result into an empty list.
 */
using BetCompareModel.Html;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

#pragma warning disable 1998

namespace BetCompare.ViewModel
{
	public class CoteurPronosReader
	{
		private const string _coteurPronoUrl = "http://www.coteur.com/prono-coteur.php";
		private const string _coteurUrl = "http://www.coteur.com/parions-sport.php";
		/// <summary>
		/// Null means not fetched yet or the fetch gave null; in both cases the next Retrieve call
		/// fetches again.
		/// </summary>
		private HtmlDocument _coteurMainHtmlDocument;
		private HtmlDocument _coteurPronoMainHtmlDocument;
		/// <summary>
		/// Last date that GetDate parsed successfully. It is returned when a later row's date can't
		/// be read, so that row inherits the previous row's date. The value persists across calls
		/// on the same instance.
		/// </summary>
		private string _dateValue;


		public CoteurPronosReader()
		{
		}


		/// <summary>
		/// Only ever assigned, never reset here, so a message from an earlier failure can remain
		/// after a later successful call.
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Blocks the calling thread until GetPronos completes. A null result becomes an empty
		/// list, so callers must check ErrorMessage to tell a failure from a lack of data.
		/// </summary>
		public List<PronosticViewModel> GetPronosList()
		{
			Task<ObservableCollection<PronosticViewModel>> pronos = this.GetPronos();
			pronos.Wait();
			var pronosticViewModels = pronos.Result;
			if (pronosticViewModels != null) return pronosticViewModels.ToList();
			return new List<PronosticViewModel>();
		}

		public async Task<ObservableCollection<PronosticViewModel>> GetPronos()
		{
			await RetrieveCoteurPronoMainHtmlDocument();
			if (this._coteurPronoMainHtmlDocument != null)
			{
				try
				{
					return await GetInternalPronos();
				}
				catch (Exception ex)
				{
					ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + ex.Message;
					return null;
				}
			}
			ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
			return null;
		}

		public List<GroupViewModel<IMatchViewModel>> GetMatchsGroupList()
		{
			Task<ObservableCollection<GroupViewModel<IMatchViewModel>>> pronos = this.GetMatchsGroup();
			pronos.Wait();
			var pronosticViewModels = pronos.Result;
			if (pronosticViewModels != null) return pronosticViewModels.ToList();
			return new List<GroupViewModel<IMatchViewModel>>();
		}
		/// <summary>
		/// A null document is reported as a connection problem; parse errors are reported with the
		/// exception text. Both cases return null.
		/// </summary>
		public async Task<ObservableCollection<GroupViewModel<IMatchViewModel>>> GetMatchsGroup()
		{
			await RetrieveCoteurMainHtmlDocument();
			if (this._coteurMainHtmlDocument != null)
			{
				try
				{
					return GetInternalMatchsCoteur();
				}
				catch (Exception ex)
				{
					ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + ex.Message;
					return null;
				}
			}
			ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
			return null;
		}

		/// <summary>
		/// Returns at once when a document is already cached, so the page is downloaded at most
		/// once per successful fetch.
		/// </summary>
		private async Task RetrieveCoteurMainHtmlDocument()
		{
			if (_coteurMainHtmlDocument != null) return;

			_coteurMainHtmlDocument = await HtmlHelper.GetHtmlDocument(_coteurUrl);
		}

		private async Task RetrieveCoteurPronoMainHtmlDocument()
		{
			if (_coteurPronoMainHtmlDocument != null) return;

			_coteurPronoMainHtmlDocument = await HtmlHelper.GetHtmlDocument(_coteurPronoUrl);
		}

		/// <summary>
		/// Reads the first 30 anchors with class "renc", each holding "Home - Away". Groups are
		/// keyed by the exact text of the parent's title attribute and created in order of first
		/// appearance. A match that throws anywhere is skipped, because it is only added at the end
		/// of the try block. Its message goes to ErrorMessage and the loop continues.
		/// </summary>
		private ObservableCollection<GroupViewModel<IMatchViewModel>> GetInternalMatchsCoteur()
		{
			var listMatchs = new ObservableCollection<GroupViewModel<IMatchViewModel>>();
			var htmlNodes = HtmlHelper.FindSubElementsWithAttribute(_coteurMainHtmlDocument, "a", "class", "renc");
			foreach (var htmlNode in htmlNodes.Take(30))
			{
				try
				{
					// The odds row is reached from the anchor by going up two parents and then two
					// siblings forward. A layout change that makes any hop null skips the match
					// through the catch below.
					var nodeLineCote = htmlNode.ParentNode.ParentNode.NextSibling.NextSibling;
					string group = HtmlHelper.ConvertToText( htmlNode.ParentNode.Attributes["title"].Value).Trim();
					var groupViewModel = listMatchs.FirstOrDefault(mg => mg.GroupName == group);
					if (groupViewModel == null)
					{
						groupViewModel = new GroupViewModel<IMatchViewModel>();
						groupViewModel.GroupName = group;
						listMatchs.Add(groupViewModel);
					}


					string teamAwayScore = HtmlHelper.ConvertToText(nodeLineCote.InnerText).Trim();
					// Splits on " - ": "Lyon - Nice" gives "Lyon" and "Nice", and a team name may
					// itself contain '-'.
					string teamHomeName = htmlNode.InnerHtml.Split(new[] { " - " }, StringSplitOptions.None)[0].Trim();
					// Index 1 throws when there is no " - ", which skips the match.
					string teamAwayName = htmlNode.InnerHtml.Split(new[] { " - " }, StringSplitOptions.None)[1].Trim();
					string time = HtmlHelper.ConvertToText(htmlNode.ParentNode.ParentNode.PreviousSibling.InnerText).Trim();
					var logoUrl = htmlNode.ParentNode.ParentNode.FirstChild.Attributes["src"].Value;
					// Strips a fixed prefix and suffix from the logo URL to get the sport name. A
					// URL with a different shape is kept unchanged as the name.
					var sportName = logoUrl.Replace("http://www.coteur.com/images/sport/xicone_", "").Replace(".png.pagespeed.ic.sOVrTPaqNt.png", "");
					var newMatchViewModel = new MatchViewModel(teamHomeName, teamAwayName, teamAwayScore);
					// FillCotesForMatch rethrows, so a bad odds cell also skips the whole match.
					FillCotesForMatch(nodeLineCote, newMatchViewModel);

					// The FDJ id is five sibling nodes after the odds line.
					//on récupère l'ID FDJ
					newMatchViewModel.IDFDJ = nodeLineCote.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerText;
					newMatchViewModel.Time = time;
					newMatchViewModel.SportName = sportName;
					newMatchViewModel.SportLogoSourcePath = logoUrl;
					groupViewModel.Children.Add(newMatchViewModel);
				}
				catch (Exception exception)
				{
					ErrorMessage = exception.Message;
				}

			}
			return listMatchs;
		}

		/// <summary>
		/// Maps three exact image sources to "1", "N" and "2". A node that is not an img, or any
		/// other source, gives an empty string.
		/// </summary>
		private static string GetProno(HtmlNode node)
		{
			if (node.Name == "img")
			{
				string src = node.Attributes["src"].Value;
				if (src.Equals("http://www.coteur.com/images/parions-sport/20x16x1.gif.pagespeed.ic.h98fKebbXq.png"))
				{
					return "1";
				}

				if (src.Equals("http://www.coteur.com/images/parions-sport/20x16xn.gif.pagespeed.ic.5v3HnS7yBH.png"))
				{
					return "N";
				}

				if (src.Equals("http://www.coteur.com/images/parions-sport/20x16x2.gif.pagespeed.ic.40I67q8sFg.png"))
				{
					return "2";
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The order of steps matters. AddCotesDomicile creates the single CoteViewModel that the
		/// draw and away steps then fill through Cotes.FirstOrDefault, and each odds node is found
		/// from the one before it.
		/// </summary>
		private static void FillCotesForMatch(HtmlNode node, MatchViewModel newMatchViewModel)
		{
			try
			{
				//on récupère le noeud de la cote domicile pour en ressortir la cote
				var nodeCoteDomicile = HtmlHelper.FindNextSiblingWithAttribute(node, "a", "title", "Cliquez pour plus de détails");
				AddCotesDomicile(newMatchViewModel, nodeCoteDomicile);
				var nodeCoteNul = nodeCoteDomicile.ParentNode.NextSibling.NextSibling;
				AddCotesNul(newMatchViewModel, nodeCoteNul);
				var nodeCoteExterieur = nodeCoteNul.NextSibling.NextSibling;
				AddCotesExterieur(newMatchViewModel, nodeCoteExterieur);

				// This is null when the tip cell has no children; Prono is then left unset.
				var ProNode = nodeCoteExterieur.NextSibling.NextSibling.FirstChild;
				if (ProNode != null)
				{
					var IconeProNode = ProNode.NextSibling;
					var newProno = GetProno(IconeProNode);
					newMatchViewModel.Prono = newProno;
				}
			}
			catch (Exception)
			{

				throw;
			}
		}

		/// <summary>
		/// The text is parsed with the invariant culture, so "2.10" gives 2.1. Non-numeric text
		/// throws and aborts the match.
		/// </summary>
		private static void AddCotesDomicile(MatchViewModel newMatchViewModel, HtmlNode node)
		{
			var newCoteViewModel = new CoteViewModel();
			newCoteViewModel.Match = newMatchViewModel;
			//on récupère la cote
			var stringCote = node.InnerText.Trim();
			newCoteViewModel.CoteDomicile = Convert.ToDouble(stringCote, CultureInfo.InvariantCulture);
			newMatchViewModel.Cotes.Add(newCoteViewModel);
		}

		private static void GetInfosSitePari(CoteViewModel cote, HtmlNode node)
		{
			var htmlNodesImg = HtmlHelper.FindSubElements(node, "img").FirstOrDefault();
			if (htmlNodesImg == null) return;
			var logoUrl = htmlNodesImg.Attributes["src"].Value;
			// Takes the last path segment up to its first dot, so ".../abc.png" gives "abc".
			cote.NomSitePari = logoUrl.Split('/').Last().Split('.').First();
			cote.LogoUrlFromWeb = Path.Combine("http://www.coteur.com/", logoUrl);
		}

		private static string GetNomSitePari(HtmlNode node)
		{
			var htmlNodesImg = HtmlHelper.FindSubElements(node, "img").FirstOrDefault();
			if (htmlNodesImg != null)
			{
				var logoUrl = htmlNodesImg.Attributes["src"].Value;
				var split = logoUrl.Split('/').Last();
				return split.Split('.').First();
			}
			return string.Empty;
		}
		/// <summary>
		/// Does nothing if no home odds were added. Unlike the draw, a parse failure here throws.
		/// </summary>
		private static void AddCotesExterieur(MatchViewModel newMatchViewModel, HtmlNode node)
		{
			var currentCote = newMatchViewModel.Cotes.FirstOrDefault();
			if (currentCote == null) return;
			currentCote.Match = newMatchViewModel;
			var stringCote = node.InnerText.Trim();
			currentCote.CoteExterieur = Convert.ToDouble(stringCote, CultureInfo.InvariantCulture);
		}

		private static void AddCotesNul(MatchViewModel newMatchViewModel, HtmlNode node)
		{
			var currentCote = newMatchViewModel.Cotes.FirstOrDefault();
			if (currentCote == null) return;
			currentCote.Match = newMatchViewModel;
			var stringCote = node.InnerText.Trim();
			// A non-numeric draw cell is ignored, and CoteNul keeps its default value.
			try
			{
				currentCote.CoteNul = Convert.ToDouble(stringCote, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Cuts from the first "&lt;table" to the end of the first "&lt;/table&gt;" (8 is its
		/// length). For "ab&lt;table&gt;x&lt;/table&gt;cd", start is 2 and end is 10+8=18, so the
		/// length is 16, giving "&lt;table&gt;x&lt;/table&gt;".
		/// </summary>
		private static HtmlNode GetHtmlNodeDetail(string detailCote)
		{
			int startIndex = detailCote.IndexOf("<table");
			int endIndex = detailCote.IndexOf("</table>") + 8;
			var lengthSubstring = endIndex - startIndex;
			string subString = detailCote.Substring(startIndex, lengthSubstring);
			//on converti la substring en table
			var node = HtmlNode.CreateNode(subString);
			return node;
		}


		/// <summary>
		/// Contains no await and runs synchronously; it only stores the detail page URL.
		/// </summary>
		private static async Task LoadTextPronosticFromOtherPage(HtmlNode node, PronosticViewModel prono)
		{
			prono.UrlPronosticCoteur = GetPronosticCoteurUrl(node);
		}

		private static string GetPronosticCoteurUrl(HtmlNode nodeProno)
		{
			// Takes the first "a" after the previous sibling of the tip's grandparent, and
			// prefixes its href with the site root.
			HtmlNode nodeHtml = nodeProno.ParentNode.ParentNode;
			HtmlNode htmlNodeParent = HtmlHelper.FindNextElement(nodeHtml.PreviousSibling, "a");
			string idTitre = htmlNodeParent.Attributes["href"].Value;
			return "http://www.coteur.com/" + idTitre;
		}

		/// <summary>
		/// Reads at most the first 10 tip anchors. It stops at the first tip whose date is over a
		/// day old, and later anchors are not examined. If an exception interrupts the loop, the
		/// tips gathered so far are returned. In that case no placeholder is added, even when the
		/// list is empty.
		/// </summary>
		private async Task<ObservableCollection<PronosticViewModel>> GetInternalPronos()
		{
			var listPronosHtml = new ObservableCollection<PronosticViewModel>();

			try
			{
				//stockage des seulements 10 dates en liste...

				var htmlNodes = HtmlHelper.FindSubElementsWithAttribute(_coteurPronoMainHtmlDocument, "a", "title", "Cliquez pour plus de détails");
				foreach (var htmlNode in htmlNodes.Take(10))
				{
					var cote = htmlNode.InnerText;
					var date = GetDate(htmlNode);
					if (date != null)
					{
						// The first 10 characters are the dd/MM/yyyy part of GetDate's format,
						// read at midnight. Adding one day means a tip on day D is kept until the
						// start of day D+1.
						var dateToCheck = Convert.ToDateTime(date.Substring(0, 10), new CultureInfo("Fr-fr"));
						if (dateToCheck.AddDays(1) < DateTime.Now)
						{
							break;
						}
					}
					var matchName = GetMatchName(htmlNode);
					//on rajoute une équipe avec le prono dessus
					var newProno = new PronosticViewModel(matchName, null, null, date);
					newProno.Cote = cote;
					newProno.Surtitre = newProno.Match.Trim();

					// Throws when the match name has no " - ". The catch below then sets
					// ErrorMessage and returns the tips gathered so far.
					FillInfosForEquipes(matchName, newProno);
					FillTitresForProno(newProno, htmlNode);
					await LoadTextPronosticFromOtherPage(htmlNode, newProno);

					listPronosHtml.Add(newProno);
				}
				// An empty result is replaced by a single "no tips today" entry, so a loop that
				// finishes normally never returns an empty list.
				if (listPronosHtml.Count == 0)
				{
					var pasDePronostic = new PronosticViewModel();
					pasDePronostic.Pronostic = "Pas de pronostic aujourd'hui";
					pasDePronostic.Titre = "Pas de pronostic aujourd'hui";
					pasDePronostic.Surtitre = "Exceptionnellement";
					listPronosHtml.Add(pasDePronostic);
				}
			}
			catch (Exception ex)
			{
				ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + ex.Message;
			}
			return listPronosHtml;
		}

		/// <summary>
		/// Splits at the first " - ". For "Lyon - Nice", the index is 4, so home is "Lyon" and the
		/// substring from 6 with length 11-4-2=5 is " Nice". Trim then gives "Nice".
		/// </summary>
		private static void FillInfosForEquipes(string matchName, PronosticViewModel prono)
		{
			int indexTiret = matchName.IndexOf(" - ");
			string equipeDomicileName = matchName.Substring(0, indexTiret).Trim();
			string equipeExterieureName = matchName.Substring(indexTiret + 2, matchName.Length - indexTiret - 2).Trim();
			prono.EquipeDomicile = new EquipeViewModel(equipeDomicileName);
			prono.EquipeExterieure = new EquipeViewModel(equipeExterieureName);
		}

		private static void FillTitresForProno(PronosticViewModel prono, HtmlNode nodeProno)
		{
			var titreProno = GetPronoTitre(nodeProno);
			prono.Titre = titreProno;
			prono.TitreIntro = prono.Match;
			prono.TitreConclusion = "Prono : " + titreProno;
		}

		private static string GetPronoTitre(HtmlNode nodeProno)
		{
			// This is the fifth child node of the tip's grandparent row; GetMatchName reads the
			// third.
			return nodeProno.ParentNode.ParentNode.FirstChild.NextSibling.NextSibling.NextSibling.NextSibling.InnerText;
		}

		private static string GetUrlLogoDomicile(HtmlDocument docProno)
		{
			var logoNode = HtmlHelper.FindSubElementsWithAttribute(docProno.DocumentNode, "img", "width", "100").FirstOrDefault();
			if (logoNode != null)
			{
				return logoNode.GetAttributeValue("src", string.Empty);
			}
			return string.Empty;
		}

		private static string GetUrlLogoExterieure(HtmlDocument docProno)
		{
			var htmlNodes = HtmlHelper.FindSubElementsWithAttribute(docProno.DocumentNode, "img", "width", "100");
			// Returns the source of the third img with width 100, and only when there are more
			// than two such images.
			if (htmlNodes != null && htmlNodes.Count > 2)
			{
				var logoNode = htmlNodes[2];
				var urlLogo = logoNode.GetAttributeValue("src", "");
				return urlLogo;
			}
			return string.Empty;
		}

		private static string GetMatchName(HtmlNode nodeProno)
		{
			// Rewrites " vs " as " - " so that FillInfosForEquipes can split it: "Lyon vs Nice"
			// becomes "Lyon - Nice".
			return nodeProno.ParentNode.ParentNode.FirstChild.NextSibling.NextSibling.InnerText.Replace(" vs ", " - ").Trim();
		}

		/// <summary>
		/// Joins the text before the first div with id "review" to the text of the first span with
		/// class "bleu", separated by a space. A null document gives null.
		/// </summary>
		private static string GetPronoTitle(HtmlDocument doc)
		{
			string titre = null;
			if (doc != null)
			{
				var titresNodes = HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "div", "id", "review");
				var bold = titresNodes.FirstOrDefault();
				var partNom1 = bold.PreviousSibling.InnerText;
				var spanNode = HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "span", "class", "bleu").FirstOrDefault();
				var partNom2 = spanNode.InnerText;
				titre = string.Format("{0} {1}", partNom1, partNom2);
			}
			return titre;
		}

		private static string GetCote(HtmlNode nodeProno)
		{
			var cotesNode = HtmlHelper.FindSubElementsWithAttribute(nodeProno, "p", "class", "cote").FirstOrDefault();
			var cote = cotesNode.InnerText;
			return cote;
		}

		/// <summary>
		/// The date is read from the first child of the row after the tip's grandparent, parsed
		/// with French culture, and reformatted as "dd/MM/yyyy - HH:mm". On any failure it returns
		/// the last good value, which is null if no date has parsed yet.
		/// </summary>
		private string GetDate(HtmlNode nodeProno)
		{
			try
			{
				//on récupère la date grace au noeud suivant de la table en cours
				var testDateNode = nodeProno.ParentNode.ParentNode.NextSibling;
				var dateNode = testDateNode.FirstChild;
				var dateStringForConvert = dateNode.InnerText;
				DateTime dateASauvegarder;
				var cultureFormat = new CultureInfo("fr-FR");

				dateASauvegarder = Convert.ToDateTime(dateStringForConvert, cultureFormat);
				_dateValue = dateASauvegarder.ToString("dd/MM/yyyy - HH:mm");
				return _dateValue;
			}
			catch
			{
				return this._dateValue;
			}
		}
	}
}
