/*
 * Calls each site reader directly, without MainViewModel, and pins the values it parses: KJames
 * tips with their results, top videos, the day's results in the B2 layout, every sport with its
 * leagues, odds and sure bets, and the image search. Each test makes its own reader or view model,
 * so the tests share no state.
 */
using BetCompare.ViewModel;
using Xunit;

namespace BetCompare.Tests
{
    public class LibraryJobsTests
    {
        [Fact]
        public async Task KJamesReadsEachTipWithItsResultWhenThereIsOne()
        {
            var tips = await new KJamesPronosReader().GetPronosKJames();
            Assert.Equal(new[] { "Lyon - Nice", "Chelsea - Arsenal", "Milan - Juventus" }, tips.Select(t => t.Match));
            var lyon = tips[0];
            // Pronostic keeps the leading space taken from the page.
            Assert.Equal((" Lyon", "1.85", "20/12/2030 21:00"), (lyon.Pronostic, lyon.Cote, lyon.Date));
            Assert.Equal(("http://www.kjamespronos.fr/logos/lyon.png", "http://www.kjamespronos.fr/logos/nice.png"), (lyon.EquipeDomicile.UrlLogo, lyon.EquipeExterieure.UrlLogo));
            Assert.Equal("http://www.kjamespronos.fr/images/gagne.png", lyon.ResultatImage);
            // Tips without a result get an empty ResultatImage, not null.
            Assert.Equal(("", ""), (tips[1].ResultatImage, tips[2].ResultatImage));
        }

        [Fact]
        public async Task TopReadsEveryVideoAndTranslatesTheKnownTitles()
        {
            var videos = await new TopReader().GetVideos();
            // The first three titles are translated; the fourth has no known translation and stays
            // as read.
            Assert.Equal(new[] { "Top Buts de la semaine", "Top Passes de la semaine", "Top Arrêts de la semaine", "Best Skills - Week 12" }, videos.Select(v => v.Titre));
            Assert.Equal("https://www.youtube.com/embed/tg12", videos[0].VideoUrl);
        }

        [Fact]
        public async Task ResultatsDuJourReadsTheB2LayoutWithStatesAndLogos()
        {
            var reader = new ResultatsDuJourReader();
            var matchs = await reader.GetMatchs();
            Assert.Equal(new[] { "Lyon - Nice|2 - 1|Terminé|17:00", "Lille - Lens|-|A venir|21:00", "Chelsea - Arsenal|0 - 0|En cours|18:30" },
                matchs.Select(m => $"{m.Name}|{m.Score}|{m.Etat}|{m.Date}"));
            Assert.Equal("http://www.livefootball.fr/matchs-du-jour/img/ligue1.png", matchs[0].ChampionnatLogoSourcePath);
            var groups = (await reader.GetMatchsGroup()).Groups;
            // GroupName carries a trailing space, hence "Ligue 1 :2"; Count is the number of
            // matches in the group, two of them Ligue 1.
            Assert.Equal(new[] { "Ligue 1 :2", "Premier League :1" }, groups.Select(g => g.GroupName + ":" + g.Count));
        }

        [Fact]
        public void AllSportsLoadsEverySupportedSportWithItsLeaguesOddsAndSureBets()
        {
            var allSports = new AllSportsViewModel();
            var sports = allSports.GetAllSportsCotes();
            Assert.Equal(new[] { "FOOTBALL", "TENNIS", "TURF" }, sports.Select(s => s.Name));
            // GetAllSportsCotes returns synchronously, and TopSports must then hold the same three
            // sports.
            Assert.Equal(sports, allSports.TopSports);

            var ligue1 = sports[0].Championnats.Single();
            Assert.Equal(new[] { "Samedi 20 décembre 2030:2", "Dimanche 21 décembre 2030:1" }, ligue1.MatchsGroup.Select(g => g.GroupName + ":" + g.Count));
            var lyon = (MatchViewModel)ligue1.MatchsGroup[0].Children[0];
            Assert.Equal("Lyon - Nice", lyon.Name);
            Assert.Equal(new[] { "betclic", "winamax" }, lyon.Cotes.Select(c => c.NomSitePari));
            // The best odds per outcome are 2.1, 3.6 and 4.5; 1/2.1 + 1/3.6 + 1/4.5 ≈ 0.9762, so
            // the profit is (1/0.9762 − 1) × 100 ≈ 2.44%, checked to two decimals.
            Assert.Equal((2.1, 3.6, 4.5), (lyon.BestCoteDomicileValue, lyon.BestCoteNulValue, lyon.BestCoteExterieurValue));
            Assert.Equal(2.44, lyon.SureBetBenefice, 2);
            Assert.StartsWith("SureBet possible à ", lyon.Benefice);
            Assert.Equal("", ((MatchViewModel)ligue1.MatchsGroup[0].Children[1]).Benefice);

            var race = sports[2].Championnats.Single();
            Assert.True(race.IsTurf && race.IsOneParticipantEvent);
            // Each race is a group found by its full name, and its children must be
            // ChevalViewModel, or the Cast throws.
            var runners = race.MatchsGroup.Single(g => g.GroupName == "R1C1 Prix de Vincennes").Children.Cast<ChevalViewModel>().ToList();
            Assert.Equal(new[] { "3 Fire Star Jockey : J. Dupont", "5 Bold Runner Jockey : P. Martin", "8 Belle de Mai Jockey : A. Leroy" },
                runners.Select(r => $"{r.Numero} {r.Name} {r.Jockey}"));

            // ReloadSports must rebuild the same sports and leagues rather than add to them.
            allSports.ReloadSports();
            Assert.Equal(new[] { "FOOTBALL", "TENNIS", "TURF" }, allSports.Sports.Select(s => s.Name));
            Assert.Equal("Ligue 1", allSports.Sports[0].Championnats.Single().Name);
        }

        [Fact]
        public async Task SearchImagesReturnsOnlyTheImagesWhoseTitleHoldsTheWord()
        {
            var search = await SearchGooglePicture.SearchImages("zidane", 0, 20, false);
            // TotalResultsAvailable counts only the matching images, three here.
            Assert.Equal(3, search.TotalResultsAvailable);
            Assert.Equal(new[] { "http://images.example.org/zidane-but.jpg", "http://images.example.org/zidane-coach.jpg?size=large&crop=1", "http://images.example.org/zidane-ronaldo.jpg" },
                search.Results.Select(r => r.ImageUrl));
            var coach = search.Results[1];
            Assert.Equal((640, 480, 51200, "http://images.example.org/tb/zidane-coach.jpg"), (coach.ImageWidth, coach.ImageHeight, coach.ImageSize, coach.ThumbnailUrl));
            // Asking for 40 results gives exactly 40.
            Assert.Equal(40, (await SearchGooglePicture.SearchImages("foule", 0, 40, false)).Results.Count);
        }
    }
}
