/*
 * Builds the view model for one championship: LoadMatchs downloads the championship page, picks
 * team matches or, failing those, single-participant runners out of the HTML, and files each one
 * into a named group in MatchsGroup. Tile size comes from the parent sport's grid size.
 * RefreshSize and Orientation changes are pushed down to every match in every group, so matches
 * must be loaded before those notifications reach anything.
 */
using BetCompareModel.Html;
using HtmlAgilityPack;
using Zenbetia.MvvmFramework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PortableBetCompareViewModel.ViewModel;

namespace BetCompare.ViewModel
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ChampionnatViewModel : ViewModelBase
    {
        private string _name;
        private string _link;
        private SportViewModel _sport;

        private double _gridHeight;
        private double _gridWidth;

        private CustomOrientation _orientation;

        private ObservableCollection<GroupViewModel<IMatchViewModel>> _matchsGroup;

        /// <summary>
        /// IsTurf is set only when the sport's name is exactly "TURF"; any other name leaves it
        /// false.
        /// </summary>
        public ChampionnatViewModel(string name, string link, SportViewModel sport)
        {
            this._name = name;
            this._matchsGroup = new ObservableCollection<GroupViewModel<IMatchViewModel>>();
            this._link = link;
            this._sport = sport;
            if(sport.Name == "TURF")
            {
                this.IsTurf = true;
            }
        }



        // Empty constructor needed for deserialization

        public ChampionnatViewModel()
        {
            
        }

        public double GridHeight
        {
            get
            {
                return this._gridHeight;
            }
            set
            {
                if (this._gridHeight != value)
                {
                    this._gridHeight = value;
                    this.OnPropertyChanged("GridHeight");
                }
            }
        }

        public double GridWidth
        {
            get
            {
                return this._gridWidth;
            }
            set
            {
                if (this._gridWidth != value)
                {
                    this._gridWidth = value;
                    this.OnPropertyChanged("GridWidth");
                }
            }
        }

        /// <summary>
        /// Ignores its own grid fields and scales the sport's grid. For example, a sport GridHeight
        /// of 800 gives 800 * 0.25 - 20 = 180.
        /// </summary>
        public double Height
        {
            get
            {
                var pourcent = this.GetPourcentHeightFromNumberOfTiles(this._sport.ChampionnatsCount);
                return this._sport.GridHeight * pourcent-20;
            }
        }

        /// <summary>
        /// Same scheme with a 0.2 ratio and a 15 margin: a sport GridWidth of 1000 gives 1000 * 0.2
        /// - 15 = 185.
        /// </summary>
        public double Width
        {
            get
            {

                var pourcent = this.GetPourcentFromNumberOfTiles(this._sport.ChampionnatsCount);
                var width = this._sport.GridWidth * pourcent-15;
                return width;
            }
        }

        /// <summary>
        /// Every championship of a sport shares one image; a sport named TURF maps to "TURF.png".
        /// </summary>
        public string ImagePath
        {
            get
            {
                return this._sport.Name + ".png";
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public ObservableCollection<GroupViewModel<IMatchViewModel>> MatchsGroup
        {
            get
            {
                return this._matchsGroup;
            }
            set
            {
                if (this._matchsGroup != value)
                {
                    this._matchsGroup = value;
                    this.OnPropertyChanged("MatchsGroup");
                }
            }
        }

        [DataMember]
        public bool IsOneParticipantEvent
        {
            get;
            set;
        }

        [DataMember]
        public int MatchsCount
        {
            get;
            set;
        }

        [DataMember]
        public bool IsTurf
        {
            get;
            set;
        }

        /// <summary>
        /// Besides notifying its own listeners, the setter forwards the change to each match, so
        /// matches bound to it update too.
        /// </summary>
        public CustomOrientation Orientation
        {
            get { return this._orientation; }
            set
            {
                if (this._orientation != value)
                {
                    this._orientation = value;
                    this.OnPropertyChanged("Orientation");
                    this.RefreshProperty("Orientation");
                }
            }
        }

        public string CurrentImageSourcePath
        {
            get
            {
                // Uses the app package URI scheme, so the image is read from the Assets folder
                // shipped with the app.
                var path = "ms-appx:///Assets/" + this.ImagePath;
                return path;
            }
        }

        /// <summary>
        /// Raises Width, Height and Orientation on the matches only, not on this object, so views
        /// bound to this object's Width and Height do not get these notifications.
        /// </summary>
        public void RefreshSize()
        {
            this.RefreshProperty("Width");
            this.RefreshProperty("Height");

            this.RefreshProperty("Orientation");
        }

        /// <summary>
        /// Walks every group and every child; throws if MatchsGroup is null, as it is after the
        /// parameterless constructor until it is assigned.
        /// </summary>
        private void RefreshProperty(string property)
        {
            foreach (var groupViewModel in MatchsGroup)
            {
                foreach (var match in groupViewModel.Children)
                {
                    match.OnPropertyChanged(property);
                }
            }
        }

        /// <summary>
        /// Returns the same ratio whatever the tile count passed in.
        /// </summary>
        private double GetPourcentHeightFromNumberOfTiles(int numberOfTiles)
        {
            var pourcent = 0.25;
            return pourcent;
        }

        private double GetPourcentFromNumberOfTiles(int numberOfTiles)
        {
            var pourcent = 0.2;
            return pourcent;
        }

        /// <summary>
        /// Matches are first looked up as anchors of class "otn"; the existing groups are cleared
        /// only after the download, so they stay visible while the page loads.
        /// </summary>
        public async Task LoadMatchs()
        {
            var doc = await HtmlHelper.GetHtmlDocument(this._link);
            string html = "a";
            string val = "otn";

            // Get matchs
            var gameList = HtmlHelper.FindSubElementsWithAttribute(doc, html, "class", val);

            MatchsGroup.Clear();

            // Single participant (TURF)
            if (gameList.Count == 0)
            {
                html = "h2";
                val = "matchname";
                gameList = HtmlHelper.FindSubElementsWithAttribute(doc, html, "class", val);
                IsOneParticipantEvent = true;
            }

            // Counts HTML nodes, not matches: six team anchors give MatchsCount 6 but only three
            // matches.
            this.MatchsCount = gameList.Count;

            // In the team case the loop steps by two: the body's own increment plus the for
            // increment. AddMatch1ou2Equipes reads entries i and i+1 as one pair, so with 6 anchors it
            // handles pairs (0,1), (2,3), (4,5). With an odd count, the last pass reads past the
            // end of the list. A single participant event reads one runner a pass.
            for (int i = 0; i < gameList.Count; i++)
            {
                this.AddMatch(gameList, i);
                if (!IsOneParticipantEvent) i++;
            }

            // Raised once after filling, because groups and children were added to the existing
            // collection without replacing it.
            this.OnPropertyChanged("MatchsGroup");
            
        }

        /// <summary>
        /// The flag set in LoadMatchs selects the parser for every entry of one load.
        /// </summary>
        private void AddMatch(List<HtmlNode> gameList, int i)
        {
            // Turf case handling once
            if (IsOneParticipantEvent)
            {
                this.AddParticipant(gameList, i);
                return;
            }

            // else
            this.AddMatch1ou2Equipes(gameList, i);


        }

        /// <summary>
        /// Ancestors yields the nearest table first, so Last() is the outermost table; the node two
        /// siblings before it holds the race text used as the date.
        /// </summary>
        private void AddParticipant(List<HtmlNode> gameList, int i)
        {
            // Retrieve informations for one horse
            var infoNode = gameList[i].Ancestors("table").Last().PreviousSibling.PreviousSibling;
            var date = infoNode.InnerText.Replace("\n", String.Empty).Trim();
            var cheval = gameList[i].InnerText.Replace("\n", String.Empty).Trim();
            // The jockey is read from the node right after the runner's heading, with its label
            // removed.
            var jockey = gameList[i].NextSibling.InnerText.Replace("\n", String.Empty).Replace("Jockey/Driver :", String.Empty).Trim();

            // The race text serves as group name, so runners sharing it end up in one group.
            var eventNumber = date;

            ChevalViewModel match = new ChevalViewModel(cheval, jockey, eventNumber, "date", this);

            match.LoadCotes(gameList[i]);

            var group = this.GetGroup(eventNumber);

            group.Children.Add(match);
        }

        /// <summary>
        /// Groups are found by exact name and created on first use, so group order follows the
        /// order in which names first appear on the page.
        /// </summary>
        private GroupViewModel<IMatchViewModel> GetGroup(string groupName)
        {
            var group = MatchsGroup.FirstOrDefault(@group => @group.GroupName == groupName);

            if (group == null)
            {
                group = new GroupViewModel<IMatchViewModel>(groupName);
                MatchsGroup.Add(group);
            }
            return group;
        }

        /// <summary>
        /// Entry i holds the sporting event text and entry i+1 the team names; the increment below
        /// is local and does not move the caller's index.
        /// </summary>
        private void AddMatch1ou2Equipes(List<HtmlNode> gameList, int i)
        {
            // sporting event
            var sportingEvent = gameList[i].InnerText;
            i++;

            // Retrieve informations for team names
            var teamNamesNode = gameList[i];

            var teamNames = teamNamesNode.InnerText;

            // Retrieve informations date, event name
            var dateInfos = HtmlHelper.ConvertToText(teamNamesNode.ParentNode.NextSibling.InnerHtml);


            MatchViewModel match = new MatchViewModel(sportingEvent, teamNames, dateInfos, this);

            match.LoadCotes(teamNamesNode);

            // Keeps the text before the first 'à', so "Samedi à 20h45" gives the group "Samedi";
            // without an 'à', the whole trimmed text is used.
            var groupName = dateInfos.Split('à')[0].Trim();

            var group = this.GetGroup(groupName);

            group.Children.Add(match);
        }
    }
}
