/*
 * Holds one bookmaker's home, draw and away odds for a match and turns them into display values:
 * text with "-" standing in for a zero, plus bold weight and red colour when a value equals the
 * owning match's best value. The best-value checks read the IMatchViewModel held in Match, so
 * Match must be set before any IsBest, FontWeight or ForeGround property is read. The stored odds
 * and the site name raise change notifications through ViewModelBase only when their value
 * actually changes.
 */
using Zenbetia.MvvmFramework;
using PortableBetCompareViewModel.ViewModel.Enums;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BetCompare.ViewModel
{
    public class CoteViewModel:ViewModelBase
    {
        private double _coteExterieur;
        private double _coteNul;
        private double _coteDomicile;
        /// <summary>
        /// Refers to the same list object as the match's Cotes, taken in the constructor and again
        /// each time Match changes; nothing else in this class reassigns it.
        /// </summary>
        private List<CoteViewModel> _allCotes;
        private string _nomSitePari;
        private IMatchViewModel _match;

        /// <summary>
        /// Reads match.Cotes at once, so match must not be null; the new instance is not added to
        /// that list here, which is left to the caller.
        /// </summary>
        public CoteViewModel(double coteDomicile, double coteNul, double coteExterieur, string nomSitePari, IMatchViewModel match)
        {
            _coteDomicile = coteDomicile;
            _coteNul = coteNul;
            _coteExterieur = coteExterieur;
            _allCotes = match.Cotes;
            _nomSitePari = nomSitePari;
            _match = match;
        }   

        /// <summary>
        /// Leaves Match null; the reader calls this and then sets Match before filling in any odds.
        /// </summary>
        public CoteViewModel()
        {
        }

        public IMatchViewModel Match
        {
            get { return _match; }
            set
            {
                // Compares references, so setting the same match again does nothing; a null value
                // passes this check and then throws when Cotes is read.
                if (_match != value)
                {
                    _match = value;
                    // Written to the field rather than through AllCotes, so only the "Match"
                    // notification is raised.
                    _allCotes = _match.Cotes;
                    OnPropertyChanged("Match");
                }
            }
        }

        private List<CoteViewModel> AllCotes
        {
            get { return _allCotes; }
            set
            {
                if (_allCotes != value)
                {
                    _allCotes = value;
                    OnPropertyChanged("AllCotes");
                }
            }
        }

        public bool IsBestCoteDomicile
        {
            get
            {
                // Exact double equality with no zero guard, so a missing home odd of 0 counts as
                // best when the match's best home value is also 0.
                return CoteDomicile == Match.BestCoteDomicileValue;
            }
        }
        
        public bool IsBestCoteNul
        {
            get
            {
                var bestCoteNulValue = Match.BestCoteNulValue;
                // Example: a best draw value of 3.2 with CoteNul 3.2 gives true, while a best
                // value of 0 gives false even though CoteNul is also 0, so matches without a draw
                // are never highlighted.
                return bestCoteNulValue!=0 && CoteNul == bestCoteNulValue;
            }
        }

        public CustomFontWeight FontWeightDomicile
        {
            get
            {
                // Each of the six styling properties depends only on its IsBest flag: true gives
                // bold and red, false gives normal weight and black.
                if (IsBestCoteDomicile)
                    return CustomFontWeight.Bold;
                return CustomFontWeight.Normal;
            }
        }

        public CustomColor ForeGroundDomicile
        {
            get
            {
                if (IsBestCoteDomicile)
                    return CustomColor.Red;
                return CustomColor.Black;
            }
        }

        public CustomColor ForeGroundNul
        {
            get
            {
                if (IsBestCoteNul)
                    return CustomColor.Red;
                return CustomColor.Black;
            }
        }

        public CustomFontWeight FontWeightNul
        {
            get
            {
                if (IsBestCoteNul)
                    return CustomFontWeight.Bold;
                return CustomFontWeight.Normal;
            }
        }

        public CustomFontWeight FontWeightExterieur
        {
            get
            {
                if (IsBestCoteExterieur)
                    return CustomFontWeight.Bold;
                return CustomFontWeight.Normal;
            }
        }

        public CustomColor ForeGroundExterieur
        {
            get
            {
                if (IsBestCoteExterieur)
                    return CustomColor.Red;
                return CustomColor.Black;
            }
        }

        public bool IsBestCoteExterieur
        {
            get
            {
                return CoteExterieur == Match.BestCoteExterieurValue;
            }
        }

        [DataMember]
        public double CoteDomicile
        {
            get { return _coteDomicile; }
            set
            {
                if (_coteDomicile != value)
                {
                    _coteDomicile = value;
                    // Only "CoteDomicile" is notified; bindings on CoteDomicileAsString or on the
                    // home styling properties are not told about the change.
                    OnPropertyChanged("CoteDomicile");
                }
            }
        }

        public string CoteDomicileAsString
        {
            get
            {
                // Example: 0 gives "-", and 1.85 is formatted with the current culture, so it may
                // show as "1,85".
                if (_coteDomicile == 0)
                    return "-";
                return _coteDomicile.ToString();
            }
        }

        public string CoteNulAsString
        {
            get
            {
                // AddCotesNul leaves CoteNul at 0 when the draw text fails to parse, and that also
                // shows as "-" here.
                if (!HasCoteNul)
                    return "-";
                return _coteNul.ToString();
            }
        }
        
        [DataMember]
        public double CoteNul
        {
            get { return _coteNul; }
            set
            {
                if (_coteNul != value)
                {
                    _coteNul = value;
                    OnPropertyChanged("CoteNul");
                }
            }
        }

        public bool HasCoteNul
        {
            get { return CoteNul != 0; }
        }

        [DataMember]
        public double CoteExterieur
        {
            get { return _coteExterieur; }
            set
            {
                if (_coteExterieur != value)
                {
                    _coteExterieur = value;
                    OnPropertyChanged("CoteExterieur");
                }
            }
        }

        [DataMember]
        public string NomSitePari
        {
            get { return _nomSitePari; }
            set
            {
                if (_nomSitePari != value)
                {
                    _nomSitePari = value;
                    OnPropertyChanged("NomSitePari");
                }
            }
        }


        public string LogoPath
        {
            get
            {
                // Builds a relative asset path from the site name, for example "abc" becomes
                // "../Assets/abc.png"; a null name gives "../Assets/.png".
                return $@"../Assets/{NomSitePari}.png";
            }
        }

        /// <summary>
        /// Filled by GetInfosSitePari in the reader; as a plain auto-property, setting it raises no
        /// change notification.
        /// </summary>
        public string LogoUrlFromWeb { get; set; }
    }
}
