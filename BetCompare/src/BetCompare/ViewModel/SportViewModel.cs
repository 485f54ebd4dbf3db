/*
 * Serializable view model for one sport tile, holding its championship view models and the sizing
 * values used to lay the tile out. The main constructor pairs championship names with links by
 * index and creates one ChampionnatViewModel per name, passing itself as the parent. Tile width
 * and height come from the parent AllSportsViewModel's grid size scaled by a fixed fraction.
 * Orientation changes and RefreshSize push property-change notifications down to every
 * championship and to every match in its groups. LoadChampionnats then loads matches for at most
 * the first three championships, one after another.
 */
using Zenbetia.MvvmFramework;
using PortableBetCompareViewModel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BetCompare.ViewModel
{
    /// <summary>
    /// Only the DataMember properties are serialized; the parent link, grid sizes and orientation
    /// are not.
    /// </summary>
    [DataContract]
    public class SportViewModel : ViewModelBase
    {
        #region Members
        private string _name;
        private AllSportsViewModel _allSports;
        private ObservableCollection<ChampionnatViewModel> _championnats;

        private double _gridHeight;
        private double _gridWidth;
        private CustomOrientation _orientation;
        private string _currentImageSourcePath;
        #endregion

        #region Constructor        
        /// <summary>
        /// Championships are created before _allSports is assigned, so they are built while
        /// AllSports on this instance is still null.
        /// </summary>
        public SportViewModel(AllSportsViewModel allSports, string name, List<string> links, List<string> namesOfChampionnats)
        {
            _name = name;
            LoadChampionnats(links, namesOfChampionnats);

            _allSports = allSports;

        }
        /// <summary>
        /// Runs the main constructor with the source's values, so a new set of championship view
        /// models is built from the same names and links.
        /// </summary>
        public SportViewModel(SportViewModel sport) : this(sport.AllSports, sport.Name, sport.Links, sport.NamesOfChampionnats)
        {
            Links = sport.Links;
            Name = sport.Name;
        }

        public SportViewModel()
        {
        }

        #endregion


        #region Public properties
        [DataMember]
        public List<string> Links { get; set; }
        /// <summary>
        /// The setter discards its value, so a deserialized path is ignored and the path is always
        /// rebuilt from ImagePath inside the app package Assets folder, e.g. FOOT.png for a sport
        /// named foot.
        /// </summary>
        [DataMember]
        public string CurrentImageSourcePath
        {
            get
            {
                return "ms-appx:///Assets/" + ImagePath;
            }
            set
            {

            }
        }

        public double GridHeight
        {
            get
            {
                return _gridHeight;
            }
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
            get
            {
                return _gridWidth;
            }
            set
            {
                if (_gridWidth != value)
                {
                    _gridWidth = value;
                    OnPropertyChanged("GridWidth");
                }
            }
        }
        /// <summary>
        /// With a parent GridHeight of 900 this gives 900 × 0.33 − 20 = 277.
        /// </summary>
        public double Height
        {
            get
            {
                var pourcentHeight = GetPourcentHeightFromNumberOfTiles(AllSports.SportsCount);
                return AllSports.GridHeight * pourcentHeight - 20;
            }
        }
        /// <summary>
        /// With a parent GridWidth of 1000 this gives 1000 × 0.33 − 15 = 315.
        /// </summary>
        public double Width
        {
            get
            {
                var pourcentWidth = GetPourcentFromNumberOfTiles(AllSports.SportsCount);
                return AllSports.GridWidth * pourcentWidth - 15;
            }
        }

        public string ImagePath
        {
            get
            {
                // Name is upper-cased, so the file name is also upper-case.
                return Name + ".png";
            }
        }
        [DataMember]
        public string Name
        {
            get
            {
                // The stored value keeps its case; only reads are upper-cased, and the setter
                // compares against the stored value.
                return _name.ToUpper();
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

        public int Index
        {
            get
            {
                // One-based position in the parent's Sports list, or 0 when this instance is not
                // in it, since IndexOf returns -1.
                return AllSports.Sports.IndexOf(this) + 1;
            }
        }
        [DataMember]
        public ObservableCollection<ChampionnatViewModel> Championnats
        {
            get
            {
                return _championnats;
            }
            set
            {
                if (_championnats != value)
                {
                    _championnats = value;
                    OnPropertyChanged("Championnats");
                }
            }
        }

        public AllSportsViewModel AllSports
        {
            get
            {
                return _allSports;
            }
            set
            {
                if (_allSports != value)
                {
                    _allSports = value;
                    OnPropertyChanged("AllSports");
                }
            }
        }
        [DataMember]
        public string FilePath
        {
            get;
            set;
        }

        [DataMember]
        public List<string> NamesOfChampionnats
        {
            get;
            set;
        }

        [DataMember]
        public int ChampionnatsCount { get; set; }

        /// <summary>
        /// On a change, notifies this view model and then every championship and match through
        /// RefreshProperty.
        /// </summary>
        public CustomOrientation Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                if (_orientation != value)
                {

                    _orientation = value;
                    OnPropertyChanged("Orientation");
                    RefreshProperty("Orientation");
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Notifies only the championships and their matches, not this view model itself, so
        /// bindings to this instance's Width and Height are not refreshed here.
        /// </summary>
        public void RefreshSize()
        {
            RefreshProperty("Width");
            RefreshProperty("Height");
            RefreshProperty("Orientation");

        }
        #endregion

        #region Private methods
        /// <summary>
        /// Links[i] is matched with the i-th name, so links must have at least as many entries as
        /// namesOfChampionnats.
        /// </summary>
        private void LoadChampionnats(List<string> links, List<string> namesOfChampionnats)
        {
            _championnats = new ObservableCollection<ChampionnatViewModel>();
            Links = links;
            var i = 0;
            NamesOfChampionnats = namesOfChampionnats;
            ChampionnatsCount = NamesOfChampionnats.Count;

            foreach (var championnat in NamesOfChampionnats)
            {
                _championnats.Add(new ChampionnatViewModel(championnat, Links[i], this));
                i++;
            }
        }

        /// <summary>
        /// Walks championships, then each of their MatchsGroup groups, then each group's Children,
        /// and raises the named property on each; Championnats must be non-null.
        /// </summary>
        private void RefreshProperty(string property)
        {
            foreach (var championnat in Championnats)
            {
                championnat.OnPropertyChanged(property);

                foreach (var group in championnat.MatchsGroup)
                {
                    foreach (var match in group.Children)
                    {
                        match.OnPropertyChanged(property);
                    }
                }
            }
        }

        private double GetPourcentHeightFromNumberOfTiles(int numberOfTiles)
        {
            // A fixed fraction, the same for any tile count.
            var pourcent = 0.33;
            return pourcent;
        }

        private double GetPourcentFromNumberOfTiles(int numberOfTiles)
        {
            var pourcent = 0.33;
            return pourcent;
        }
        #endregion

        /// <summary>
        /// Awaits each championship in turn and stops after three, so later championships stay
        /// unloaded.
        /// </summary>
        internal async Task LoadChampionnats()
        {
            int i = 0;
            foreach (var championnat in Championnats)
            {
                if (i == 3)
                    break;
                await championnat.LoadMatchs();
                i++;
            }
        }
    }
}
