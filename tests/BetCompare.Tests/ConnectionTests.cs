/*
 * Runs every reader, plus AllSportsViewModel and a Coteur tip, inside Sites.Empty and expects the
 * same outcome from each: the fetch yields null rather than an exception, and ErrorMessage equals
 * Sites.Connexion. AllSportsViewModel instead ends with an empty Sports list.
 */
using BetCompare.ViewModel;
using Xunit;

namespace BetCompare.Tests
{
    /// <summary>Against the stand-in serving an empty folder, every page is missing.</summary>
    public class ConnectionTests
    {
        [Fact]
        public void EachReaderGivesItsConnectionMessageAndNull()
        {
            Sites.Empty(() =>
            {
                var affiches = new AffichesReader();
                // Result rethrows a failed task as an AggregateException, so each reader must
                // handle its own failure for this to give null.
                Assert.Null(affiches.GetMatchs().Result);
                var rmc = new RMCReader();
                Assert.Null(rmc.GetPronos().Result);
                var coteur = new CoteurPronosReader();
                Assert.Null(coteur.GetPronos().Result);
                Assert.Null(coteur.GetMatchsGroup().Result);
                var direct = new CotesDirectReader();
                Assert.Null(direct.GetMatchsGroup().Result);
                var sos = new SosPronosReader();
                Assert.Null(sos.GetPronos().Result);
                var matchs = new MatchsDuJourReader();
                Assert.Null(matchs.GetMatchsGroup().Result);
                var resultats = new ResultatsDuJourReader();
                Assert.Null(resultats.GetMatchsGroup().Result);
                var buzz = new BuzzReader();
                Assert.Null(buzz.GetVideos().Result);
                var top = new TopReader();
                Assert.Null(top.GetVideos().Result);
                var kjames = new KJamesPronosReader();
                Assert.Null(kjames.GetPronosKJames().Result);
                var picture = new PictureOfTheDayReader();
                Assert.Null(picture.GetPictureOfTheDayUrl().Result);
                var allSports = new AllSportsViewModel();
                allSports.LoadSports().Wait();
                Assert.Empty(allSports.Sports);
                // All twelve messages are checked in one pass, so any reader that leaves its
                // ErrorMessage unset fails here.
                Assert.All(new[] { affiches.ErrorMessage, rmc.ErrorMessage, coteur.ErrorMessage, direct.ErrorMessage, sos.ErrorMessage, matchs.ErrorMessage,
                    resultats.ErrorMessage, buzz.ErrorMessage, top.ErrorMessage, kjames.ErrorMessage, picture.ErrorMessage, allSports.ErrorMessage },
                    message => Assert.Equal(Sites.Connexion, message));

                // The tip starts with text, so the test can show that a failed detail load
                // replaces it with an empty string rather than keeping it.
                var tip = new PronosticViewModel { Pronostic = "court", UrlPronosticCoteur = "http://www.coteur.com/prono/lyon-nice.php" };
                tip.LoadPronosticText().Wait();
                Assert.Equal("", tip.Pronostic);
            });
        }
    }
}
