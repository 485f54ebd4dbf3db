/*
 * Scrapes a comparison web page into sport models. Load and LoadSports both lead to
 * FillSports(url), which fetches the page through HtmlHelper.GetHtmlDocument. The HtmlDocument
 * overload then finds each sport div, reads its anchor links and texts, and builds a SportModel
 * from them. Sports is cleared and refilled after each successful fetch, and failures leave their
 * text in ErrorMessage instead of throwing.
 */
namespace BetCompareModel.Model.FranceLoader
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;

	using BetCompareModel.Html;

	using HtmlAgilityPack;

	public class FranceAllSportsModel : IAllSportsModel
	{
		#region Fields

		#endregion

		#region Constructors and Destructors

		public FranceAllSportsModel()
		{
			this.Sports = new List<ISportModel>();
		}

		#endregion

		#region Public Properties

		public async Task Load()
		{
			await this.LoadSports();
		}

		public List<ISportModel> Sports { get; set; }

		
		#endregion

		/// <summary>
		/// The list is rebuilt on every read, and FillSports reads it once per sport div. Names are
		/// compared exactly, so a different case or spelling is not excluded.
		/// </summary>
		private List<string> NotSupportedSports
		{
			get
			{
				var notSupportedSports = new List<string>();
				notSupportedSports.Add("turf");
				notSupportedSports.Add("hippisme");
				notSupportedSports.Add("cyclisme");
				notSupportedSports.Add("auto-moto");
				return notSupportedSports;
			}
		}

		public async Task LoadSports()
		{
			var url = "http://www.comparateur-de-cotes.fr/comparateur/football";
			await this.FillSports(url);
		}

		private async Task FillSports(string url)
		{

			// A null document means the fetch failed. In that case Sports is left untouched and
			// only ErrorMessage changes.
			var doc = await HtmlHelper.GetHtmlDocument(url);
			if (doc != null)
			{
				try
				{
					// Sports is cleared before parsing, and the parse builds its whole list before
					// any Add. A parse exception therefore leaves Sports empty rather than half
					// filled.
					this.Sports.Clear();
					var sports = this.FillSports(doc);
			
					this.SportsCount = sports.Count;

					foreach (var sport in sports)
					{
						this.Sports.Add(sport);
					}
				}
				catch (Exception exception)
				{
					this.ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + exception.Message;
				}
			}
			else
			{
				this.ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
			}
		}

		private List<SportModel> FillSports(HtmlDocument doc)
		{
			// The class attribute must equal "sportdiv" exactly, so a div whose class attribute
			// also lists other classes is not found.
			List<HtmlNode> sportNodes = HtmlHelper.FindSubElementsWithAttribute(doc, "div", "class", "sportdiv");
			var listSport = new List<string>();
			var strLinks = new List<string>();
			var groupNames = new List<string>();

			var sportModels = new List<SportModel>();

			foreach (var nodeSport in sportNodes)
			{
				var sport = GetSportName(nodeSport);
				if (this.NotSupportedSports.Contains(sport))
				{
					continue;
				}

				listSport.Add(sport);
				// Links and group names come from the same anchors in the same order, so index i
				// of each list describes the same competition. SportModel relies on that pairing.
				strLinks = GetLinks(nodeSport);
				groupNames = GetGroupNames(nodeSport);

				var sportModel = new SportModel(this, sport, strLinks, groupNames);

				// A div without anchors yields no championnats, so that sport is dropped here.
				if (sportModel.Championnats.Count > 0)
				{
					sportModels.Add(sportModel);
				}
			}

			return sportModels;
		}

		private static string GetSportName(HtmlNode nodeSport)
		{
			var link = GetLinks(nodeSport).FirstOrDefault();
			string sport = string.Empty;
			// GetLinks always adds a prefix, so the first link is null only when the div has no
			// anchors; only then does the id fallback run.
			if (!string.IsNullOrEmpty(link))
			{
				// The fixed prefix splits into scheme, empty and host parts, so index 4 is the
				// second path segment of the href. An href with fewer segments throws here, and
				// FillSports(url) catches it.
				sport = link.Split('/')[4];
			}
			else
			{
				sport = GetSportFromDivId(nodeSport);
			}

			return sport;
		}

		private static string GetSportFromDivId(HtmlNode nodeSport)
		{
			// A missing id attribute makes the indexer return null, and this line then throws.
			// Unknown ids give an empty name, which is not in NotSupportedSports.
			var nodeId = nodeSport.Attributes["id"].Value;
			switch (nodeId)
			{
				case "d1":
					return "football";
				case "d2":
					return "tennis";
				case "d3":
					return "handball";
				case "d4":
					return "rugby";
				case "d5":
					return "basketball";
				case "d6":
					return "volleyball";
				case "d7":
					return "hockey-sur-glace";
				case "d8":
					return "boxe";
				case "d9":
					return "cyclisme";
				case "d10":
					return "auto-moto";
				case "d11":
					return "hippisme";
				default:
					return string.Empty;
			}
		}

		private static List<string> GetLinks(HtmlNode nodeSport)
		{
			var aList = nodeSport.Descendants("a");
			var linkList = new List<string>();
			foreach (var a in aList)
			{
				// An anchor without href throws here. Otherwise the href is appended verbatim
				// after the fixed prefix.
				linkList.Add("http://www.comparateur-de-cotes.fr/" + a.Attributes["href"].Value);
			}

			return linkList;
		}

		private static List<string> GetGroupNames(HtmlNode nodeSport)
		{
			var aList = nodeSport.Descendants("a");
			var linkList = new List<string>();

			foreach (var a in aList)
			{
				// InnerText is kept raw, with no trimming or entity decoding.
				linkList.Add(a.InnerText);
			}

			return linkList;
		}

		public string ErrorMessage { get; set; }

		public int SportsCount { get; set; }
	}
}
