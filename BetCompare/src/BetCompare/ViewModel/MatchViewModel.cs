/*
 * Builds one match for display from team names and a French date string, and collects each
 * bookmaker's odds as CoteViewModel entries, either through AddCote or by reading HTML table rows
 * in LoadCotes. The best home, draw and away odds are the maxima over the group of odds whose draw
 * flag fits the match type, and SureBetBenefice hands those maxima to SureBetCalculator. Tile size
 * and font size come from the ChampionnatViewModel passed to the four-argument constructor. Only
 * members marked DataMember take part in DataContract serialization; Name, Date, DateTime and the
 * team objects are not among them.
 */
using HtmlAgilityPack;
using Zenbetia.MvvmFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using BetCompareModel.Html;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Globalization;

namespace BetCompare.ViewModel
{
    [DataContract]
    public class MatchViewModel : ViewModelBase, IMatchViewModel
    {
        private string _name;
        private EquipeViewModel _equipeDomicile;
        private EquipeViewModel _equipeExterieure;
        private string _date;
        private ChampionnatViewModel _championnatViewModel;
        private string _meilleuresCotes;

        /// <summary>
        /// Runs the three-argument constructor first, then stores the championship; only this
        /// constructor sets _championnatViewModel, which GridHeight, GridWidth, Height, Width and
        /// FontSize all read.
        /// </summary>
        public MatchViewModel(string equipeDomicileName, string equipeExterieurName, string date, ChampionnatViewModel championnatViewModel)
            : this(equipeDomicileName, equipeExterieurName, date)
        {
            _championnatViewModel = championnatViewModel;
        }

        public MatchViewModel(string equipeDomicileName, string equipeExterieurName, string date, string championnatName)
            : this(equipeDomicileName, equipeExterieurName, date)
        {
            ChampionnatName = championnatName;
        }

        /// <summary>
        /// Keeps the raw date text in Date, then fills DateTime. It first tries the whole text as a
        /// French date. If that fails, it parses the part before 'à' as the date and keeps the
        /// trimmed part after it as Time. If both attempts fail, DateTime keeps its default value
        /// and Time stays null. Cotes is created only here, so after the parameterless constructor
        /// it stays null until something assigns it.
        /// </summary>
        public MatchViewModel(string equipeDomicileName, string equipeExterieurName, string date)
        {
            try
            {
                Date = date;
                try
                {
                    DateTime = Convert.ToDateTime(date, new CultureInfo("fr-FR"));
                }
                catch
                {
                    try
                    {
                        DateTime = Convert.ToDateTime(date.Split('à')[0], new CultureInfo("fr-FR"));
                        Time = date.Split('à')[1].Trim();
                    }
                    catch
                    {

                    }
                }
                EquipeDomicile = new EquipeViewModel(equipeDomicileName);
                EquipeExterieure = new EquipeViewModel(equipeExterieurName);
                Name = String.Format("{0} - {1}", EquipeDomicile.Name, EquipeExterieure.Name);
                Cotes = new List<CoteViewModel>();
            }
            catch
            {
                // Reached only if building the teams, the name or the list throws, so later steps
                // in the block may not have run.
                ErrorMessage = "Mauvaise données pour le constructeur de MatchViewModel";
            }
        }

        public MatchViewModel()
        {

        }

        public DateTime DateTime { get; set; }

        public string ShortDate
        {
            get
            {
                CultureInfo cultureinfo = new CultureInfo("fr-FR");
                var str = cultureinfo.DateTimeFormat.GetDayName(DateTime.DayOfWeek);
                // Keeps the first three letters of the French day name, followed by a French
                // day-and-abbreviated-month form, so a "lundi" gives a text starting with "lun".
                return str.Substring(0, 3) + " " + DateTime.ToString("dd MMM", new CultureInfo("fr-FR"));
            }
        }

        public string ShortDateAndTime
        {
            get
            {
                return ShortDate + " à " + Time;
            }
        }

        public string Benefice
        {
            get
            {
                // Text appears only for a strictly positive result: 2.5 becomes "SureBet possible
                // à 2.50%", with the decimal separator of the current culture.
                if (SureBetBenefice > 0)
                    return "SureBet possible à " + SureBetBenefice.ToString("0.00") + "%";
                return string.Empty;
            }
        }

        public string Category
        {
            get { return null; }
        }

        [DataMember]
        public List<CoteViewModel> Cotes { get; set; }

        [DataMember]
        public string IDFDJ { get; set; }

        public string IDFDJText
        {
            get { return "ID = " + IDFDJ; }
        }

        public string Prono { get; set; }

        public string PronoText
        {
            get
            {
                if (String.IsNullOrEmpty(Prono) == false)
                {
                    return "Prono : " + Prono;
                }
                return string.Empty;
            }
        }

        [DataMember]
        public string ChampionnatName { get; set; }

        [DataMember]
        public string SportName { get; set; }

        [DataMember]
        public string Time { get; set; }

        [DataMember]
        public string SportLogoSourcePath { get; set; }

        public string ChampionnatLogoSourcePath
        {
            get; 
            set;
        }

        public ChampionnatViewModel Championnat
        {
            get
            {
                return _championnatViewModel;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Date
        {
            get
            {
                return _date;
            }

            set
            {
                if (_date != value)
                {
                    _date = value;
                    OnPropertyChanged("Date");
                }
            }
        }

        public string DateUpper
        {
            get
            {
                return Date.ToUpper();
            }
        }

        public string DateAndTime
        {
            get
            {
                return Date + " à " + Time;
            }
        }

        public EquipeViewModel EquipeDomicile
        {
            get
            {
                return _equipeDomicile;
            }

            set
            {
                if (_equipeDomicile != value)
                {
                    _equipeDomicile = value;
                    OnPropertyChanged("EquipeDomicile");
                }
            }
        }

        public EquipeViewModel EquipeExterieure
        {
            get
            {
                return _equipeExterieure;
            }

            set
            {
                if (_equipeExterieure != value)
                {
                    _equipeExterieure = value;
                    OnPropertyChanged("EquipeExterieure");
                }
            }
        }

        public double SureBetBenefice
        {
            get
            {
                // Uses the three-value overload for home/draw/away matches, and otherwise the
                // two-value one. In that case the best values can be -1 when Cotes is empty.
                if (IsMatch1X2)
                    return SureBetCalculator.SureBetBenefice(BestCoteDomicileValue, BestCoteNulValue, BestCoteExterieurValue);
                return SureBetCalculator.SureBetBenefice(BestCoteDomicileValue, BestCoteExterieurValue);
            }
        }

        public IEnumerable<CoteViewModel> CotesWithNul
        {
            get
            {
                return Cotes.Where(cote => cote.HasCoteNul);
            }
        }

        public IEnumerable<CoteViewModel> CotesWithoutNul
        {
            get
            {
                return Cotes.Where(cote => cote.HasCoteNul == false);
            }
        }

        /// <summary>
        /// True only when more entries carry a draw odd than not. With 3 against 1 it is true. With
        /// a tie, such as 2 against 2 or an empty list, both this and IsMatch12 are false.
        /// </summary>
        public bool IsMatch1X2
        {
            get
            {
                var countNul = CotesWithNul.Count();
                var noNul = CotesWithoutNul.Count();

                return countNul > noNul;
            }
        }

        public bool IsMatch12
        {
            get
            {
                var countNul = CotesWithNul.Count();
                var noNul = CotesWithoutNul.Count();

                return countNul < noNul;
            }
        }

        public double BestCoteDomicileValue
        {
            get
            {

                // In this branch CotesWithNul holds at least one entry, because its count beats a
                // count that is zero or more, so Max cannot fail on an empty sequence.
                if (IsMatch1X2 == true)
                {
                    var coteMax = CotesWithNul.Max(cote => cote.CoteDomicile);
                    return coteMax;
                }
                // Max over an empty sequence of doubles throws, which happens when every entry has
                // a draw or the list is empty. The catch turns that into -1.
                try
                {
                    var coteMax = CotesWithoutNul.Max(cote => cote.CoteDomicile);
                    return coteMax;
                }
                catch
                {
                    return -1;
                }
            }
        }

        public double BestCoteNulValue
        {
            get
            {
                if (IsMatch1X2 == true)
                {
                    var coteMax = CotesWithNul.Max(cote => cote.CoteNul);
                    return coteMax;
                }
                // Two-way matches report no draw odd, so 0 stands in for it.
                return 0;
            }
        }

        public double BestCoteExterieurValue
        {
            get
            {
                if (IsMatch1X2 == true)
                {
                    var coteMax = CotesWithNul.Max(cote => cote.CoteExterieur);
                    return coteMax;
                }
                try
                {
                    var coteMax = CotesWithoutNul.Max(cote => cote.CoteExterieur);
                    return coteMax;
                }
                catch
                {
                    return -1;
                }
            }
        }

        public double GridHeight
        {
            get
            {
                return _championnatViewModel.GridHeight;
            }
        }

        public double GridWidth
        {
            get
            {
                return _championnatViewModel.GridWidth;
            }
        }

        public double Height
        {
            get
            {
                // The fraction is always 0.5 whatever the match count, so with a GridHeight of 800
                // this gives 800 * 0.5 - 60 = 340.
                double pourcent = GetPourcentHeightFromNumberOfTiles(_championnatViewModel.MatchsCount);
                return GridHeight * pourcent - 60;
            }
        }

        public double FontSize
        {
            get
            {
                // Scales text with the tile, so a Height of 340 gives 340 / 15 ≈ 22.67.
                var size = Height / 15;
                return size;
            }
        }

        public double Width
        {
            get
            {
                double pourcent = GetPourcentWidthFromNumberOfTiles(_championnatViewModel.MatchsCount);
                // The fraction is always 0.25, so a GridWidth of 1200 gives 1200 * 0.25 - 15 =
                // 285.
                return GridWidth * pourcent - 15;
            }
        }

        private double GetPourcentHeightFromNumberOfTiles(int numberOfTiles)
        {
            double pourcent = 0.5;
            return pourcent;
        }

        private double GetPourcentWidthFromNumberOfTiles(int numberOfTiles)
        {
            double pourcent = 0.25;
            return pourcent;
        }

        [DataMember]
        public string MeilleuresCotes
        {
            get
            {
                return _meilleuresCotes;
            }
            set
            {
                if (_meilleuresCotes != value)
                {
                    _meilleuresCotes = value;
                    OnPropertyChanged("MeilleuresCotes");
                }
            }
        }

        [DataMember]
        public string CoteDomicile
        {
            get
            {
                // Expects text like "Meilleures Cotes: 1.50 - 3.20 (nul) - 4.00". After the prefix
                // is removed, the part before the first '-' is "1.50". Any extra '-' in the text
                // would shift every part.
                return MeilleuresCotes.Replace("Meilleures Cotes: ", "").Split('-')[0].Trim();
            }
            set
            {
            }
        }

        [DataMember]
        public string CoteNul
        {
            get
            {
                // Removing "(nul)" and taking the second '-' part turns " 3.20 (nul) " into
                // "3.20".
                return MeilleuresCotes.Replace("(nul)", "").Split('-')[1].Trim();
            }
            set
            {
            }
        }

        [DataMember]
        public string CoteExterieur
        {
            get
            {
                // The prefix stays in the text here, but it lies before the first '-', so the
                // third part is still "4.00".
                return (MeilleuresCotes.Split('-')[2]).Trim();
            }
            set
            {
            }
        }

        [DataMember]
        public string Match
        {
            get
            {
                return String.Format("{0} - {1}", EquipeDomicile.Name, EquipeExterieure.Name);
            }
            set
            {
            }
        }

        [DataMember]
        public string Score { get; set; }

        [DataMember]
        public string Etat { get; set; }

        public void AddCote(double coteDomicile, double coteNul, double coteExterieur, string nomSitePari)
        {
            // Passes this match to each new odd and appends it to Cotes, which must already exist.
            var cote = new CoteViewModel(coteDomicile, coteNul, coteExterieur, nomSitePari, this);
            Cotes.Add(cote);
        }


        /// <summary>
        /// Reads one bookmaker row at a time: the logo cell gives the site name, and the next three
        /// cells give home, draw and away odds. These are parsed with the invariant culture, so a
        /// '.' decimal separator is expected. A home odd that fails to parse throws out of the
        /// method, and rows already added stay in Cotes.
        /// </summary>
        public void LoadCotes(HtmlNode nodeExterieur)
        {
            var nodes = GetBetNodes(nodeExterieur);
            foreach (var nodeBet in nodes)
            {
                var wantedNode = new List<HtmlNode>(nodeBet.Descendants("td").Take(4));
                var logoNode = wantedNode[0];
                var urlOfLogoImg = logoNode.Descendants("img").FirstOrDefault().Attributes["src"].Value;
                var nomSite = GetNomSiteFromLogo(urlOfLogoImg);

                var coteNodeDomicileS = wantedNode[1].InnerHtml;
                var htmlCoteDomicile = HtmlHelper.ConvertToText(coteNodeDomicileS).Trim();
                double coteDomicile = Convert.ToDouble(htmlCoteDomicile, CultureInfo.InvariantCulture);

                var coteNodeNulS = wantedNode[2].InnerHtml;

                // Both start at 0 so that a draw cell that fails to parse leaves a draw odd of 0.
                double coteNul = 0.0;
                double coteExterieur = 0.0;
                try
                {
                    var htmlCoteNul = HtmlHelper.ConvertToText(coteNodeNulS).Trim();

                    coteNul = Convert.ToDouble(htmlCoteNul, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                try
                {
                    // A row with only three cells makes this index throw, as does an unparsable
                    // away cell.
                    var coteNodeExterieurS = wantedNode[3].InnerHtml;
                    var htmlCoteExterieur = HtmlHelper.ConvertToText(coteNodeExterieurS).Trim();
                    coteExterieur = Convert.ToDouble(htmlCoteExterieur, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // The value read as the draw is moved to the away odd and the draw is cleared,
                    // so a three-cell row becomes a two-way odd with no draw.
                    coteExterieur = coteNul;
                    coteNul = 0.0;
                }

                AddCote(coteDomicile, coteNul, coteExterieur, nomSite);
            }
        }

        private static List<HtmlNode> GetBetNodes(HtmlNode nodeExterieur)
        {
            // Climbs three levels from the given node to the row that precedes the odds rows in
            // the table.
            var nodeParent = nodeExterieur.ParentNode.ParentNode.ParentNode;
            List<HtmlNode> nodeBets = new List<HtmlNode>();
            // Steps two siblings at a time, starting two after that row, and stops at the first
            // node that is missing, has no class, or whose class is not "trout". The rows
            // collected are those consecutive "trout" rows.
            for (var n = nodeParent.NextSibling.NextSibling; n != null && n.Attributes["class"] != null && n.Attributes["class"].Value == "trout"; n = n.NextSibling?.NextSibling)
            {
                nodeBets.Add(n);
            }
            return nodeBets;
        }

        /// <summary>
        /// Returns the text between the first '-' and the first '.'. For "logo-name.png", i is 5
        /// and j is 9, so Substring(5, 4) gives "name". The first '.' must come after the first
        /// '-'.
        /// </summary>
        private static string GetNomSiteFromLogo(string logo)
        {
            var i = logo.IndexOf('-') + 1;
            var j = logo.IndexOf('.');
            return logo.Substring(i, j - i);
        }
    }
}
