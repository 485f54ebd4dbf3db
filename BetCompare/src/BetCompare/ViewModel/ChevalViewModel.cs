/*
 * Models one horse in a race as a tile in a grid of odds. The constructor splits a "number - name"
 * label. LoadCotes walks the odds table rows that follow a given HTML node and turns each row into
 * a CoteViewModel. The best-odds and sure-bet properties are recomputed from Cotes on every read,
 * and IsMatch1X2 picks whether they use the three-outcome or two-outcome rows. Tile size and font
 * sizes come from the ChampionnatViewModel passed to the constructor. The IMatchViewModel members
 * that do not apply to a horse throw NotSupportedException.
 */
using Zenbetia.MvvmFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Globalization;
using BetCompareModel.Html;
using HtmlAgilityPack;

namespace BetCompare.ViewModel
{
    [DataContract]
    public class ChevalViewModel : ViewModelBase, IMatchViewModel
    {
        private string _name;
        private EquipeViewModel _cheval;
        private string _date;

        /// <summary>
        /// Not a DataMember, so it is not serialized. After deserialization or the parameterless
        /// constructor it stays null, and GridHeight, GridWidth, Height, Width and the font sizes
        /// fail until it is set.
        /// </summary>
        private ChampionnatViewModel _championnatViewModel;

        public ChevalViewModel(string cheval, string jockey, string course, string date, ChampionnatViewModel championnatViewModel)
        {
            Date = date;
            // The label must contain a hyphen: "7 - Foo" gives Numero "7" and Name "Foo". With no
            // hyphen, index 1 is out of range and the constructor throws. Only the text between
            // the first and second hyphen becomes the name.
            Numero = cheval.Split('-')[0].Trim();
            Name = cheval.Split('-')[1].Trim();

            Cheval = new EquipeViewModel(Name);
            // The parameterless constructor does not create this list, so AddCote and every odds
            // property need Cotes assigned first.
            Cotes = new List<CoteViewModel>();
            Category = course;
            // The label prefix is stored in the value itself, so Jockey is display text rather
            // than the raw name.
            Jockey = "Jockey : " + jockey;
            _championnatViewModel = championnatViewModel;            
        }

        public ChevalViewModel()
        {
        }

        [DataMember]
        public string Jockey { get; set; }

        [DataMember]
        public string Numero { get; set; }

        [DataMember]
        public string Category { get; set; }


        public string Benefice
        {
            get
            {
                // Returns an empty string when the profit is zero or negative, so the view shows
                // nothing for a non-sure-bet.
                if (SureBetBenefice > 0)
                {
                    return "SureBet possible à " + SureBetBenefice.ToString("0.00") + "%";
                }
                return string.Empty;
            }
        }

        public double SureBetBenefice
        {
            get
            {
                if (IsMatch1X2)
                {
                    return SureBetCalculator.SureBetBenefice(BestCoteDomicileValue, BestCoteNulValue, BestCoteExterieurValue);
                }
                else
                {
                    return SureBetCalculator.SureBetBenefice(BestCoteDomicileValue, BestCoteExterieurValue);

                }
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
                return Cotes.Where(cote => !cote.HasCoteNul);
            }
        }

        [DataMember]
        public bool IsMatch1X2
        {
            get
            {
                // Counts both subsets on each read. With equal counts, including no odds at all,
                // both IsMatch1X2 and IsMatch12 are false and the best-odds getters fall to their
                // two-outcome branch.
                int nbWithNul = CotesWithNul.Count();
                int nbWithoutNul = CotesWithoutNul.Count();

                return nbWithNul > nbWithoutNul;
            }
            // The setter ignores assigned values, so a deserialized value is replaced by the count
            // comparison on the next read.
            set
            {

            }
        }

        [DataMember]
        public bool IsMatch12
        {
            get
            {
                int nbWithNul = CotesWithNul.Count();
                int nbWithoutNul = CotesWithoutNul.Count();

                return nbWithNul < nbWithoutNul;
            }
            set
            {

            }
        }

        [DataMember]
        public double BestCoteDomicileValue
        {
            get
            {
                if (IsMatch1X2)
                {
                    // Cannot meet an empty sequence here, because IsMatch1X2 being true means at
                    // least one row has a draw odd.
                    var result = CotesWithNul.Max(cote => cote.CoteDomicile);
                    return result;
                }
                try
                {
                    // Max throws on an empty sequence, for example when no row lacks a draw odd.
                    // The catch turns that into -1.
                    var result = CotesWithoutNul.Max(cote => cote.CoteDomicile);
                    return result;
                }
                catch
                {
                    return -1;
                }
            }
            set
            {

            }
        }

        [DataMember]
        public double BestCoteNulValue
        {
            get
            {
                if (IsMatch1X2)
                {
                    var result = CotesWithNul.Max(cote => cote.CoteNul);
                    return result;
                }
                else
                {
                    // In a two-outcome race the draw odd is reported as 0 and not taken from any
                    // row.
                    return 0;
                }
            }
            set
            {

            }
        }

        [DataMember]
        public double BestCoteExterieurValue
        {
            get
            {
                if (IsMatch1X2)
                {
                    var result = CotesWithNul.Max(cote => cote.CoteExterieur);
                    return result;
                }
                try
                {
                    var result = CotesWithoutNul.Max(cote => cote.CoteExterieur);
                    return result;
                }
                catch
                {
                    return -1;
                }
            }
            set
            {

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
                double pourcentFromNumberOfTiles = GetPourcentHeightFromNumberOfTiles(_championnatViewModel.MatchsCount);
                // Half the grid height minus a fixed margin: with GridHeight 800, Height is 400 -
                // 60 = 340, giving FontSize 20 and FontSizeTitle about 48.6.
                return (GridHeight * pourcentFromNumberOfTiles) - 60;
            }
        }

        public double FontSize
        {
            get
            {
                var result = Height / 17;
                return result;

            }
        }

        public double FontSizeTitle
        {
            get
            {
                var result = Height / 7;
                return result;
            }
        }

        public double Width
        {
            get
            {
                double pourcentFromNumberOfTiles = GetPourcentWidthFromNumberOfTiles(_championnatViewModel.MatchsCount);

                // With GridWidth 1200 a tile is 1200 * .25 - 15 = 285 wide. It is 1200 * .15 - 15
                // = 165 for a one-participant event that is not turf.
                return (GridWidth * pourcentFromNumberOfTiles) - 15;
            }
        }

        public ChampionnatViewModel Championnat
        {
            get
            {
                return _championnatViewModel;
            }
        }

        [DataMember]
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

        [DataMember]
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

        [DataMember]
        public EquipeViewModel Cheval
        {
            get
            {
                return _cheval;
            }

            set
            {
                if (_cheval != value)
                {
                    _cheval = value;
                    OnPropertyChanged("Cheval");
                }
            }
        }

        [DataMember]
        public List<CoteViewModel> Cotes
        {
            get;
            set;
        }

        public void AddCote(double coteDomicile, double coteNul, double coteExterieur, string nomSitePari)
        {
            // The row keeps a reference to this horse, and the new odds count toward the next read
            // of every best-odds property.
            var cote = new CoteViewModel(coteDomicile, coteNul, coteExterieur, nomSitePari, this);
            Cotes.Add(cote);
        }

        public void LoadCotes(HtmlNode nodeExterieur)
        {
            List<HtmlNode> betNodes = GetBetNodes(nodeExterieur);

            foreach (HtmlNode node in betNodes)
            {
                // Only the first four cells are used: site logo, then up to three odds.
                List<HtmlNode> infos = new List<HtmlNode>(node.Descendants("td").Take(4));
                // Taken outside any try, so a row whose first cell lacks an img with a src aborts
                // the whole load.
                string logo = infos[0].Descendants("img").FirstOrDefault().Attributes["src"].Value;
                string nomSite = GetNomSiteFromLogo(logo);

                double coteDomicile = 0;
                try
                {
                    // Parsed with the invariant culture, so "2.5" reads as 2.5 whatever the user's
                    // locale. A missing cell or unparsable text leaves the odd at 0.
                    coteDomicile = Convert.ToDouble(HtmlHelper.ConvertToText(infos[1].InnerHtml).Trim(), CultureInfo.InvariantCulture);
                }
                catch
                {
                    coteDomicile = 0;
                }

                double coteNul = 0;
                double coteExterieur = 0;
                try
                {
                    coteNul = Convert.ToDouble(HtmlHelper.ConvertToText(infos[2].InnerHtml).Trim(), CultureInfo.InvariantCulture);
                }
                catch
                {

                }

                try
                {
                    coteExterieur = Convert.ToDouble(HtmlHelper.ConvertToText(infos[3].InnerHtml).Trim(), CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    // When the fourth cell is missing or not a number, the row is treated as
                    // two-outcome: the third cell's value becomes the away odd and the draw odd is
                    // reset to 0.
                    coteExterieur = coteNul;
                    coteNul = 0;
                }

                AddCote(coteDomicile, coteNul, coteExterieur, nomSite);
            }
        }

        private double GetPourcentWidthFromNumberOfTiles(int numberOfTiles)
        {
            double result = .25;

            if (Championnat.IsOneParticipantEvent && !Championnat.IsTurf)
            {
                result = result * .6;
            }

            return result;
        }

        private double GetPourcentHeightFromNumberOfTiles(int numberOfTiles)
        {
            double result = .5;
            return result;
        }

        private List<HtmlNode> GetBetNodes(HtmlNode nodeExterieur)
        {
            // Climbs five ancestors from the given node to reach the row that heads this horse's
            // odds block.
            var betNode = nodeExterieur.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode;

            List<HtmlNode> result = new List<HtmlNode>();
            // Steps two siblings at a time and stops at the first visited sibling without class
            // "trout" or without a title attribute. Only that contiguous run of rows becomes this
            // horse's odds.
            for (var item = betNode.NextSibling.NextSibling; item!=null && item.Attributes["class"] != null &&
                item.Attributes["class"].Value == "trout" && item.Attributes["title"] !=null; item = item.NextSibling.NextSibling)
            {
                result.Add(item);
            }

            return result;
        }

        private string GetNomSiteFromLogo(string logo)
        {
            // Takes the text between the first hyphen and the first dot: "logo-site.png" gives
            // first 5 and last 9, so "site". A path with a dot before its first hyphen makes the
            // length negative, and Substring throws.
            int first = logo.IndexOf('-') + 1;
            int last = logo.IndexOf('.');

            return logo.Substring(first, last - first);
        }

        /// <summary>
        /// This member and the ones below are IMatchViewModel members that a horse entry does not
        /// support; any get or set throws.
        /// </summary>
        public string ShortDate
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string SportLogoSourcePath
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public string ChampionnatName
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public string SportName
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public string Match
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public string PronoText
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string IDFDJText
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
