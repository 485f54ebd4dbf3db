/*
 * Checks the data MainViewModel shows on each tab once loading has finished. LoadedApp loads one
 * MainViewModel through LoadAndroidData, and xUnit hands that same instance to every test in
 * AppTabsTests, so those tests mostly read it and only one changes it. Tests that need LoadData or
 * Sites.Empty build their own MainViewModel. AppWithoutSitesTests checks that a load with nothing
 * to read finishes and keeps what the collections already hold. Groups flattens a grouping into
 * "group:match,match" strings, so one assertion compares a whole grouping.
 */
using BetCompare.ViewModel;
using BetCompareXamarin.ViewModel;
using Xunit;

namespace BetCompare.Tests
{
    /// <summary>The app's MainViewModel, loaded as the app starts it (LoadAndroidData).</summary>
    public class LoadedApp
    {
        public MainViewModel Main { get; } = new MainViewModel();

        public LoadedApp()
        {
            // Idle is passed as the condition that the load has ended, so a busy flag missing from
            // Idle is not part of that condition.
            Sites.OnMainLoop(Main.LoadAndroidData, () => Idle(Main));
        }

        /// <summary>
        /// True only once IsDataLoaded is set and all eight busy flags are false;
        /// AppWithoutSitesTests reuses it for a load it starts itself.
        /// </summary>
        public static bool Idle(MainViewModel main) =>
            main.IsDataLoaded && !main.IsBusyAffiches && !main.IsBusyRMC && !main.IsBusyCoteur && !main.IsBusySOS
            && !main.IsBusyCotes && !main.IsBusyCotesDirect && !main.IsBusyResultats && !main.IsBusyVideos;
    }

    public class AppTabsTests : IClassFixture<LoadedApp>
    {
        readonly MainViewModel _main;

        public AppTabsTests(LoadedApp app)
        {
            _main = app.Main;
        }

        [Fact]
        public void AffichesShowTheMatchBlocksAndSkipTheOneMissingItsTeams()
        {
            // The exact order is asserted, so the reader must keep the page's order of match
            // blocks while leaving out the one without teams.
            Assert.Equal(new[] { "Lyon - Nice", "Chelsea - Arsenal", "Milan - Juventus" }, _main.Affiches.Select(m => m.Name));
            var lyon = _main.Affiches[0];
            Assert.Equal(("Ligue 1", "20/12/2030 21:00"), (lyon.ChampionnatName, lyon.Date));
            Assert.Equal(("http://www.cotes.fr/logos/lyon.png", "http://www.cotes.fr/logos/nice.png"), (lyon.EquipeDomicile.UrlLogo, lyon.EquipeExterieure.UrlLogo));
            Assert.Equal(("2.10", "3.40", "3.60"), (lyon.CoteDomicile, lyon.CoteNul, lyon.CoteExterieur));
        }

        [Fact]
        public void RmcShowsTheTipsWithATitleAndStripsTheBetLink()
        {
            Assert.Equal(new[] { "PSG - OM :le Classique", "Real - Barça : un Clasico ouvert", "Lakers - Celtics" }, _main.RmcPronos.Select(p => p.Titre));
            var psg = _main.RmcPronos[0];
            Assert.Equal(("Ligue 1", "1.65", "http://rmcsport.bfmtv.com/paris-sportifs/img/psg-om.jpg"), (psg.Surtitre, psg.Cote, psg.UrlImage));
            // The third tip has no image, and that must come out as null rather than an empty
            // string.
            Assert.Null(_main.RmcPronos[2].UrlImage);
            // Pronostic keeps the markup, emptied link included, while PronosticAsText keeps only
            // the text.
            Assert.Equal("<p>Le PSG gagne à domicile.</p><a></a>", psg.Pronostic);
            Assert.Equal("Le PSG gagne à domicile.", psg.PronosticAsText);
        }

        [Fact]
        public void CoteurShowsTheTipsUpToTheOneWithoutTwoTeams()
        {
            Assert.Equal(new[] { "Lyon - Nice", "Chelsea - Arsenal", "Nadal - Federer" }, _main.CoteurPronos.Select(p => p.Surtitre));
            var lyon = _main.CoteurPronos[0];
            Assert.Equal(("Victoire de Lyon", "1.85", "20/12/2030 - 21:00"), (lyon.Titre, lyon.Cote, lyon.Date));
            Assert.Equal(("Lyon", "Nice"), (lyon.EquipeDomicile.Name, lyon.EquipeExterieure.Name));
            Assert.Equal("http://www.coteur.com/prono/lyon-nice.php", lyon.UrlPronosticCoteur);
        }

        [Fact]
        public async Task ACoteurTipLoadsItsDetailText()
        {
            // This test changes the shared fixture: it loads the Pronostic of the second tip, a
            // field no other test here reads, so the order in which tests run does not matter.
            var tip = _main.CoteurPronos[1];
            await tip.LoadPronosticText();
            Assert.Equal("Chelsea et Arsenal marquent dans chacun de leurs matchs depuis un mois.", tip.Pronostic);
        }

        [Fact]
        public void SosShowsEachTipWithItsDetailPageText()
        {
            Assert.Equal(new[] { "Lyon - Nice", "Chelsea - Arsenal", "Milan - Juventus", "Lille - Rennes" }, _main.SosPronos.Select(p => p.Surtitre));
            var lyon = _main.SosPronos[0];
            Assert.Equal(("Prono : Victoire de Lyon", "20/12/2030 - 21:00"), (lyon.Titre, lyon.Date));
            // The detail text keeps its line breaks and the indentation of its second paragraph.
            Assert.Equal("Lyon reste sur cinq victoires à domicile.\n\n   Nice peine loin de ses bases.", lyon.Pronostic);
            var withoutDetails = _main.SosPronos[2];
            // A tip without details gets an empty Pronostic, not null; index 3 also gets an empty
            // text, yet its home team and title are still filled.
            Assert.Equal(("", "Juventus"), (withoutDetails.Pronostic, withoutDetails.EquipeExterieure.Name));
            var detailsWithoutTeamLink = _main.SosPronos[3];
            Assert.Equal(("", "Lille", "Prono : Victoire de Lille"), (detailsWithoutTeamLink.Pronostic, detailsWithoutTeamLink.EquipeDomicile.Name, detailsWithoutTeamLink.Titre));
        }

        [Fact]
        public void CotesGroupTheMatchesByCompetitionWithOddsTipAndFdjId()
        {
            Assert.Equal(new[] { "Ligue 1:Lyon - Nice,Lille - Saint-Etienne", "ATP Paris:Nadal - Federer" }, Groups(_main.CoteurMatchsGroup));
            // Children are typed as IMatchViewModel, so this cast throws if the reader puts
            // another implementation there.
            var lyon = (MatchViewModel)_main.CoteurMatchsGroup[0].Children[0];
            Assert.Equal(("21:00", "football", "8123", "1"), (lyon.Time, lyon.SportName, lyon.IDFDJ, lyon.Prono));
            Assert.Equal((2.1, 3.3, 3.6), (lyon.BestCoteDomicileValue, lyon.BestCoteNulValue, lyon.BestCoteExterieurValue));
            var nadal = (MatchViewModel)_main.CoteurMatchsGroup[1].Children[0];
            // The tennis match has no draw, so CoteNul is 0, and the tip is "2".
            Assert.Equal((1.6, 0, 2.3, "2"), (nadal.Cotes[0].CoteDomicile, nadal.Cotes[0].CoteNul, nadal.Cotes[0].CoteExterieur, nadal.Prono));
        }

        [Fact]
        public void DirectGroupsTheLiveMatchesAndItsLoadEnds()
        {
            Assert.False(_main.IsBusyCotesDirect);
            Assert.Equal(new[] { "Liga:Real - Barca", "Serie A:Milan - Chievo-Verona", "NBA:Lakers - Celtics" }, Groups(_main.CotesDirectGroup));
            var real = (MatchViewModel)_main.CotesDirectGroup[0].Children[0];
            // For a live match, Date holds the current score.
            Assert.Equal(("1 - 0", "20:00", "9201", "1"), (real.Date, real.Time, real.IDFDJ, real.Prono));
        }

        [Fact]
        public void ResultatsGroupTheDaysMatchesByChampionnatAndSkipARowWithoutScore()
        {
            var groups = _main.ResultatMatchsGroup.Groups;
            Assert.Equal(new[] { "Ligue 1", "Premier League" }, groups.Select(g => g.GroupName));
            Assert.Equal(new[] { "Lyon - Nice|2 - 1|Terminé|17:00", "Lille - Lens|-|A venir|21:00" },
                groups[0].Children.Select(m => $"{m.Name}|{m.Score}|{m.Etat}|{m.Date}"));
            // Single fails if the Premier League group gains a second match, which is how this
            // test checks that the row without a score is skipped.
            Assert.Equal("Chelsea - Arsenal|0 - 0|2e mi-temps", groups[1].Children.Select(m => $"{m.Name}|{m.Score}|{m.Etat}").Single());
        }

        [Fact]
        public void VideosKeepTheArticlesWithAYoutubeOrDailymotionPlayer()
        {
            Assert.Equal(new[] { "Un but incroyable depuis le milieu de terrain", "L'arrêt réflexe de la semaine", "Le dunk géant de la nuit" },
                _main.BuzzVideos.Select(v => v.Titre));
            var goal = _main.BuzzVideos[0];
            // VideoUrl is the embed address with rel=0; YoutubeId is the part between /embed/ and
            // the query, aZ3kP9xQ1.
            Assert.Equal(("https://www.youtube.com/embed/aZ3kP9xQ1?rel=0", "aZ3kP9xQ1", "http://sport-buzz.fr/images/but-incroyable.jpg"), (goal.VideoUrl, goal.YoutubeId, goal.UrlImage));
            // A video without a YouTube player has a null YoutubeId.
            Assert.Null(_main.BuzzVideos[1].YoutubeId);
        }

        [Fact]
        public void LoadDataShowsThePictureOfTheDayAndStepsThroughThePictures()
        {
            var main = new MainViewModel();
            main.LoadData();
            // LoadData is not driven through the main loop here, so the test waits on IsDataLoaded
            // before reading.
            Sites.WaitUntil(() => main.IsDataLoaded);
            const string pictures = "https://i.pinimg.com/564x/sport-";
            Assert.Equal(pictures + "gardien-rate.jpg", main.PictureOfTheDay);
            // Each Next moves one picture forward: from gardien-rate to chien-terrain, then to
            // arbitre-glisse, then to chute-velo; Previous then goes back to arbitre-glisse.
            main.NextPictureCommand.Execute(null);
            Assert.Equal(pictures + "chien-terrain.jpg", main.PictureOfTheDay);
            main.NextPictureCommand.Execute(null);
            main.NextPictureCommand.Execute(null);
            Assert.Equal(pictures + "chute-velo.jpg", main.PictureOfTheDay);
            main.PreviousPictureCommand.Execute(null);
            Assert.Equal(pictures + "arbitre-glisse.jpg", main.PictureOfTheDay);
            // After its first load, a fresh reader's two GetPreviousPictureOfTheDayUrl calls are
            // expected to land on arbitre-glisse as well, the picture two Next steps from the
            // start above.
            var reader = new PictureOfTheDayReader();
            reader.GetPictureOfTheDayUrl().Wait();
            reader.GetPreviousPictureOfTheDayUrl();
            reader.GetPreviousPictureOfTheDayUrl();
            Assert.Equal(pictures + "arbitre-glisse.jpg", reader.GetPictureOfTheDayUrl().Result);
            // LoadData fills the RMC tips as well.
            Assert.Equal(3, main.RmcPronos.Count);
        }

        /// <summary>
        /// The cast throws if a child is not a MatchViewModel.
        /// </summary>
        static IEnumerable<string> Groups(IEnumerable<GroupViewModel<IMatchViewModel>> groups) =>
            groups.Select(g => g.GroupName + ":" + string.Join(",", g.Children.Select(m => ((MatchViewModel)m).Name)));
    }

    public class AppWithoutSitesTests
    {
        [Fact]
        public void LoadDataRunsToItsEndAndKeepsTheCollections()
        {
            var main = new MainViewModel();
            var tip = new PronosticViewModel();
            // Items added before loading let the test see whether a load with nothing to read
            // clears or replaces the collections.
            main.RmcPronos.Add(tip);
            var resultats = new GroupViewModel<MatchViewModel>("Ligue 1");
            main.ResultatMatchsGroup.Groups.Add(resultats);
            Sites.Empty(() =>
            {
                main.LoadData();
                Sites.WaitUntil(() => main.IsDataLoaded);
            });
            // Assert.Same requires the very same objects to remain, not copies with equal content.
            Assert.Same(tip, Assert.Single(main.RmcPronos));
            Assert.Same(resultats, Assert.Single(main.ResultatMatchsGroup.Groups));
            // There is no picture to read either, so PictureOfTheDay stays null.
            Assert.Null(main.PictureOfTheDay);
        }

        [Fact]
        public void LoadAndroidDataKeepsTheLiveOddsAndClearsEveryBusyFlag()
        {
            var main = new MainViewModel();
            var live = new GroupViewModel<IMatchViewModel>("Liga");
            main.CotesDirectGroup.Add(live);
            var threads = new List<int>();
            // Records the thread of every change notification raised during the load.
            main.PropertyChanged += (sender, e) => threads.Add(Environment.CurrentManagedThreadId);
            Sites.Empty(() => Sites.OnMainLoop(main.LoadAndroidData, () => LoadedApp.Idle(main)));
            Assert.Same(live, Assert.Single(main.CotesDirectGroup));
            // Every change must come from the thread running this test; if no change was raised,
            // the list is empty and Assert.All passes.
            Assert.All(threads, thread => Assert.Equal(Environment.CurrentManagedThreadId, thread));
        }
    }
}
