/*
 * Holds one betting tip for display and data-contract serialization: the match, tip, odds and date
 * as strings, plus two team view models and optional detail fields. UrlImage, EquipeDomicile,
 * EquipeExterieure and ResultatImage raise change notifications through OnPropertyChanged; the
 * other settable properties are plain auto-properties. LoadPronosticText later replaces the short
 * tip text with the review text fetched from UrlPronosticCoteur, which must be set before the
 * call.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using BetCompareModel.Html;
using HtmlAgilityPack;
using System.Threading.Tasks;
using Zenbetia.MvvmFramework;

namespace BetCompare.ViewModel
{
    [DataContract]
    public class PronosticViewModel : ViewModelBase
    {
        #region CTOR
        public PronosticViewModel(string match, string pronostic, string cote, string date)
        {
            this.Match = match;
            this.Pronostic = pronostic;
            this.Cote = cote;
            this.Date = date;
        }

        /// <summary>
        /// Chains to the four-argument constructor, then builds both team view models from the
        /// names. This is the only constructor that leaves EquipeDomicile and EquipeExterieure
        /// non-null.
        /// </summary>
        public PronosticViewModel(string match, string pronostic, string cote, string date, string equipeDomicileName, string equipeExterieurName) :
            this(match, pronostic, cote, date)
        {
            this.EquipeDomicile = new EquipeViewModel(equipeDomicileName);
            this.EquipeExterieure = new EquipeViewModel(equipeExterieurName);
        }

        public PronosticViewModel()
        {

        }
        #endregion


        [DataMember]
        public string Match { get; set; }

        [DataMember]
        public string Pronostic { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so data-contract serialization leaves it out, along with
        /// SurtitreUpperCase and UrlPronosticCoteur.
        /// </summary>
        public string PronosticAsText { get; set; }

        [DataMember]
        public string Cote { get; set; }

        [DataMember]
        public string Date { get; set; }

        [DataMember]
        public string Surtitre { get; set; }

        public string SurtitreUpperCase
        {
            get
            {
                // Computed on each read and never stored. Surtitre must be set, because a null
                // Surtitre makes this getter throw.
                return Surtitre.ToUpperInvariant();
            }
        }

        [DataMember]
        public string Titre { get; set; }

        [DataMember]
        public string Image { get; set; }


        private string _urlImage;
        [DataMember]
        public string UrlImage
        {
            get { return _urlImage; }
            set
            {
                // Notifies only on a real change, so assigning the same string again raises
                // nothing.
                if (_urlImage != value)
                {
                    _urlImage = value;
                    OnPropertyChanged("UrlImage");
                }
            }
        }

        EquipeViewModel _equipeDomicile;
        [DataMember]
        public EquipeViewModel EquipeDomicile
        {
            get { return _equipeDomicile; }
            set
            {
                // The comparison uses EquipeViewModel's != operator, which is reference inequality
                // unless that type overloads it.
                if (_equipeDomicile != value)
                {
                    _equipeDomicile = value;
                    OnPropertyChanged("EquipeDomicile");
                }
            }
        }

        EquipeViewModel _equipeExterieure;
        [DataMember]
        public EquipeViewModel EquipeExterieure
        {
            get { return _equipeExterieure; }
            set
            {
                if (_equipeExterieure != value)
                {
                    _equipeExterieure = value;
                    OnPropertyChanged("EquipeExterieure");
                }
            }
        }

        [DataMember]
        public string TitreIntro { get; set; }
        [DataMember]
        public string TitreConclusion { get; set; }
        /// <summary>
        /// Address of the detail page that LoadPronosticText reads. Changing it raises no
        /// notification.
        /// </summary>
        public string UrlPronosticCoteur { get; set; }
        private string _resultatImage;
        [DataMember]
        public string ResultatImage
        {
            get { return _resultatImage; }
            set
            {
                if (_resultatImage != value)
                {
                    _resultatImage = value;
                    OnPropertyChanged("ResultatImage");
                }
            }
        }
        /// <summary>
        /// Charge le contenu du pronostic pour la page de détail
        /// </summary>
        /// <returns></returns>
        public async Task LoadPronosticText()
        {
            // UrlPronosticCoteur is handed to HtmlHelper unchanged, so it must be set before this
            // is awaited.
            HtmlDocument doc = await HtmlHelper.GetHtmlDocument(UrlPronosticCoteur);

            // Pronostic is an auto-property, so this assignment raises no change notification from
            // this class.
            Pronostic = GetPronostic(doc);
        }

        private static string GetPronostic(HtmlDocument doc)
        {
            // A null document, or a page with no div whose id is "review", yields an empty string,
            // which then overwrites the tip text loaded earlier.
            if (doc != null)
            {
                var nodePronostic = HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "div", "id", "review").FirstOrDefault();
                if (nodePronostic != null)
                {
                    string pronostic = HtmlHelper.ConvertToText(nodePronostic.InnerText);
                    return pronostic;
                }
            }
            return string.Empty;
        }
    }
}
