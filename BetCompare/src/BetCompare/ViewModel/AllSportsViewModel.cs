/*
 * Builds the app's list of sports by downloading an odds-comparison page, parsing its sport blocks
 * with HtmlAgilityPack and wrapping each block in a SportViewModel. LoadSports fetches the page,
 * and FillSports clears Sports and then adds the parsed sports one at a time.
 * SportsCollectionChanged mirrors every change to Sports into TopSports, which holds at most the
 * first twelve entries in the same order. ReloadSports rebuilds each sport from its current view
 * model, and GetAllSportsCotes blocks until the sports and every championship's matches are
 * loaded. Orientation changes are pushed down to every sport, championship and match view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

using HtmlAgilityPack;

using BetCompareModel.Html;
using Zenbetia.MvvmFramework;
using PortableBetCompareViewModel.ViewModel;


namespace BetCompare.ViewModel
{
    public class AllSportsViewModel : ViewModelBase
	{
		private ObservableCollection<SportViewModel> _sports;
        /// <summary>
        /// Kept in step with the first twelve items of Sports by SportsCollectionChanged; nothing
        /// else in this class writes to it.
        /// </summary>
        private ObservableCollection<SportViewModel> _topSports =new ObservableCollection<SportViewModel>();
        private double _gridHeight;
        private double _gridWidth;
        private CustomOrientation _orientation;
        #region CTOR

        public AllSportsViewModel()
		{
            _sports = new ObservableCollection<SportViewModel>();
            try
            {
                // The handler is attached once, to the collection created just above, so TopSports
                // follows that instance.
                Sports.CollectionChanged += SportsCollectionChanged;
            }
            catch (Exception e)
            {
                this.ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
            }

            
		}

        ~AllSportsViewModel()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// A new list is built on every read; FillSports compares each parsed sport name against it
        /// and skips matches.
        /// </summary>
        List<String> NotSupportedSports 
        { 
            get
            {
                List<String> list = new List<string>();
                list.Add("cyclisme");
                list.Add("auto-moto");
                return list;
            }
        }

        public ObservableCollection<SportViewModel> Sports
        {
            get { return _sports; }
            set
            {
                if (_sports != value)
                {
                    _sports = value;
                    OnPropertyChanged("Sports");
                }
            }
        }

        public ObservableCollection<SportViewModel> TopSports
        {
            get { return _topSports; }
            
        }

        public double GridHeight
        {
            get { return _gridHeight; }
            set
            {
                if (_gridHeight != value)
                {
                    _gridHeight = value;
                    OnPropertyChanged("GridHeight");
                }
            }
        }

        public double GridWidth
        {
            get { return _gridWidth; }
            set
            {
                if (_gridWidth != value)
                {
                    _gridWidth = value;
                    OnPropertyChanged("GridWidth");
                }
            }
        }
        
        public void RefreshSize()
        {
        }

        /// <summary>
        /// Walks sport, then championship, then every match in each match group, raising the change
        /// on each, so bindings at every level see the new value.
        /// </summary>
        private void RefreshProperty(String property)
        {
            foreach (SportViewModel sportVM in this.Sports)
            {
                sportVM.OnPropertyChanged(property);

                foreach (ChampionnatViewModel champVM in sportVM.Championnats)
                {
                    champVM.OnPropertyChanged(property);
                    foreach (GroupViewModel<IMatchViewModel> matchGroup in champVM.MatchsGroup)
                    {
                        foreach (var matchVM in matchGroup.Children)
                        {
                            matchVM.OnPropertyChanged(property);
                        }
                    }
                }
            }
        }

        public Int32 SportsCount { get; set; }

        public CustomOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    OnPropertyChanged("Orientation");
                    // Raised on the children too, because their own bindings depend on the
                    // orientation held here.
                    RefreshProperty("Orientation");
                }
            }
        }

        #endregion
         
        #region Loading

        public async Task LoadSports()
        {
            String url = "http://www.comparateur-de-cotes.fr/comparateur/football";
            await FillSports(url);
        }

        private async Task FillSports(String url)
        {
            HtmlDocument doc = await HtmlHelper.GetHtmlDocument(url);
            if (doc != null)
            {
                try
                {
                    // Clear raises a Reset event, which empties TopSports before the new sports
                    // arrive.
                    Sports.Clear();
                    ObservableCollection<SportViewModel> sports = this.FillSports(doc);
                    // Counts the parsed sports, which are already limited to those with at least
                    // one championship.
                    this.SportsCount = sports.Count;
                    foreach (SportViewModel sport in sports)
                    {
                        // Added one at a time so each Add event carries a single item at an
                        // increasing index, letting TopSports fill up to twelve entries.
                        Sports.Add(sport);
                    }
                }
                catch (Exception e)
                {
                    this.ErrorMessage = "Erreur inattendue, vous pouvez contacter le support en indiquant le message suivant :" + e.Message;
                }
            }
            else
            {
                this.ErrorMessage = "Connexion Impossible, vérifiez votre connexion internet. Si le problème persiste, veuillez contacter le support";
            }
        }

        private ObservableCollection<SportViewModel> FillSports(HtmlDocument doc)
        {
            // Each div with class "sportdiv" is one sport block; links and anchor texts are read
            // from inside it.
            List<HtmlNode> node = HtmlHelper.FindSubElementsWithAttribute(doc, "div", "class", "sportdiv");

            List<String> sportsMenu = new List<String>();
            List<String> links = new List<String>();
            List<String> groupNames = new List<String>();

            ObservableCollection<SportViewModel> result = new ObservableCollection<SportViewModel>();

            foreach (HtmlNode nodeSport in node)
            {

                string sportName = GetSportName(nodeSport);

                if (NotSupportedSports.Contains(sportName))
                    continue;

                sportsMenu.Add(sportName);

                // GetLinks and GetGroupNames enumerate the same anchors in the same order, so the
                // link and group name at one index belong together.
                links = GetLinks(nodeSport);
                groupNames = GetGroupNames(nodeSport);

                SportViewModel sportVM = new SportViewModel(this, sportName, links, groupNames);

                // Sports whose view model ends up with no championships are left out of the
                // result.
                if (sportVM.Championnats.Count > 0)
                {
                    result.Add(sportVM);
                }
            }
            return result;
        }

        public List<SportViewModel> GetAllSportsCotes()
        {
            List<SportViewModel> result = new List<SportViewModel>();
            // Blocks until the page is parsed, then blocks on each championship's match loading in
            // turn before returning a copy of Sports.
            LoadSports().Wait();
            foreach (SportViewModel sportVM in this.Sports)
            {
                foreach (var championnatVM in sportVM.Championnats)
                {
                    championnatVM.LoadMatchs().Wait();
                }
            }

            return Sports.ToList();
        }

        /// <summary>
        /// Takes the sport name from the path of the block's first link, or from the block's div id
        /// when it has no link.
        /// </summary>
        private static string GetSportName(HtmlAgilityPack.HtmlNode nodeSport)
        {
            string link0 = GetLinks(nodeSport).FirstOrDefault();
            string sportName = string.Empty;
            if (!string.IsNullOrEmpty(link0))
            {
                sportName = link0.Split('/')[4];
            }
            else
            {
                sportName = GetSportFromDivId(nodeSport);
            }
            return sportName;
        }

        /// <summary>
        /// Maps the block's fixed div id to a sport name; any other id gives an empty string, which
        /// is then treated as a sport name like any other.
        /// </summary>
        private static string GetSportFromDivId(HtmlAgilityPack.HtmlNode nodeSport)
        {
            //d1
            string divId = nodeSport.Attributes["id"].Value;

            switch (divId)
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
            IEnumerable<HtmlNode> links = nodeSport.Descendants("a");
            List<string> result = new List<string>();
            foreach (HtmlNode linkHtml in links)
            {
                // Each href is prefixed with the site root, so the links are absolute URLs that
                // GetSportName can split.
                result.Add("http://www.comparateur-de-cotes.fr/" + linkHtml.Attributes["href"].Value);
            }
            return result;
        }

        private static List<string> GetGroupNames(HtmlAgilityPack.HtmlNode nodeSport)
        {
            IEnumerable<HtmlNode> links = nodeSport.Descendants("a");
            List<string> result = new List<string>();
            foreach (HtmlNode linkHtml in links)
            {
                result.Add(linkHtml.InnerText);
            }
            return result;
        }
        #endregion

        #region Refresh
        public void ReloadSports()
        {
            // A snapshot is taken first because Clear empties the live collection that the loop
            // would otherwise read.
            ObservableCollection<SportViewModel> sportsOld = new ObservableCollection<SportViewModel>(this.Sports);
            this.Sports.Clear();

            foreach (SportViewModel sportVM in sportsOld)
            {
                SportViewModel reloadedSportVM = new SportViewModel(sportVM);
                // As in FillSports, a rebuilt sport with no championships is dropped.
                if (reloadedSportVM.Championnats.Count > 0)
                {
                    this.Sports.Add(reloadedSportVM);
                }
            }
        }
         

        #endregion

        #region TopSports
        /// <summary>
        /// Index arithmetic assumes each event moves a single item, as FillSports and ReloadSports
        /// produce; an event at index twelve or beyond changes nothing unless it shifts an item
        /// into the first twelve.
        /// </summary>
        private void SportsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Int32 topCount = 12;
            switch (e.Action)
            {

                case NotifyCollectionChangedAction.Add:
                    if (e.NewStartingIndex < topCount)
                    {
                        this.TopSports.Insert(e.NewStartingIndex, this.Sports[e.NewStartingIndex]);
                        // Inserting into a full list pushes the old twelfth item to index 12,
                        // where it is removed.
                        if (this.TopSports.Count > topCount)
                        {
                            this.TopSports.RemoveAt(topCount);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    if (e.OldStartingIndex < topCount && e.NewStartingIndex < topCount)
                    {
                        this.TopSports.Move(e.OldStartingIndex, e.NewStartingIndex);
                    }
                    else if (e.OldStartingIndex < topCount)
                    {
                        this.TopSports.RemoveAt(e.OldStartingIndex);
                        // After the move, Sports[11] is the item that slid into the last visible
                        // slot.
                        this.TopSports.Add(this.Sports[topCount-1]);
                    }
                    else if (e.NewStartingIndex < topCount)
                    {
                        // An item moved up from beyond the first twelve is inserted at its new
                        // place and the entry pushed past the limit is dropped.
                        this.TopSports.Insert(e.NewStartingIndex, this.Sports[e.NewStartingIndex]);
                        this.TopSports.RemoveAt(topCount);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldStartingIndex < topCount)
                    {
                        this.TopSports.RemoveAt(e.OldStartingIndex);
                        // Example: with 15 sports, removing index 3 leaves 14, and Sports[11] is
                        // the former index 12, which fills the freed slot; with fewer than twelve
                        // left nothing is added.
                        if (this.Sports.Count >= topCount)
                        {
                            this.TopSports.Add(this.Sports[topCount-1]);
                        }
                        
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldStartingIndex < topCount) {
                        // Only the replaced slot changes; the order of the other entries stays the
                        // same.
                        this.TopSports[e.OldStartingIndex] = this.Sports[e.OldStartingIndex];
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.TopSports.Clear();
                    // Rebuilds from scratch with the first min(Sports.Count, 12) items; after
                    // Clear this adds nothing.
                    while (this.TopSports.Count < this.Sports.Count && this.TopSports.Count < topCount)
                    {
                        this.TopSports.Add(this.Sports[this.TopSports.Count]);
                    }
                    break;
            }
        }
        #endregion
    }
}
