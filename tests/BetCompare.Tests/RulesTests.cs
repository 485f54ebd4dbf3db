/*
 * Pins the rules that the view models and helpers apply without reading any page. These are the
 * sure-bet formula, how MatchViewModel picks a two- or three-way market and its best odds, how
 * odds rows are read, the grouping order, and the top-twelve list. They also cover the dirty and
 * selection tracking of ViewModelBase, RelayCommand, and HtmlHelper's lookups. Node exposes the
 * protected ViewModelBase members that the framework tests drive directly.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using BetCompare.ViewModel;
using BetCompareModel.Html;
using HtmlAgilityPack;
using PortableClassMVVMFramework.Helper;
using Xunit;
using Zenbetia.MvvmFramework;

namespace BetCompare.Tests
{
    public class OddsRulesTests
    {
        [Fact]
        public void SureBetBeneficeWithTwoAndThreeOutcomes()
        {
            // The numbers fit (1 / Σ(1/odd) − 1) × 100: two odds of 2.1 sum to 0.9524 and give 5%;
            // three of 3.3 sum to 0.9091 and give 10%; 1.5 with 2.2 sums to 1.1212 and gives a
            // loss.
            Assert.Equal(5, SureBetCalculator.SureBetBenefice(2.1, 2.1), 6);
            Assert.Equal(10, SureBetCalculator.SureBetBenefice(3.3, 3.3, 3.3), 6);
            Assert.True(SureBetCalculator.SureBetBenefice(1.5, 2.2) < 0);
        }

        [Fact]
        public void AMatchWithMostlyDrawOddsIsPricedThreeWayFromThoseOdds()
        {
            var match = new MatchViewModel("Lyon", "Nice", "20/12/2030");
            match.AddCote(2.1, 3.3, 3.6, "betclic");
            match.AddCote(1.95, 3.6, 4.5, "winamax");
            // The unibet row has no draw, but two of the three rows do, so the match is three-way.
            match.AddCote(2.5, 0, 5.0, "unibet");
            Assert.True(match.IsMatch1X2);
            Assert.False(match.IsMatch12);
            // The best odds ignore the row without a draw: unibet's 2.5 and 5.0 would beat 2.1 and
            // 4.5 but are not chosen.
            Assert.Equal((2.1, 3.6, 4.5), (match.BestCoteDomicileValue, match.BestCoteNulValue, match.BestCoteExterieurValue));
            Assert.Equal(SureBetCalculator.SureBetBenefice(2.1, 3.6, 4.5), match.SureBetBenefice);
            Assert.Equal("SureBet possible à " + match.SureBetBenefice.ToString("0.00") + "%", match.Benefice);

            var betclic = match.Cotes[0];
            var winamax = match.Cotes[1];
            Assert.Equal((true, false, false), (betclic.IsBestCoteDomicile, betclic.IsBestCoteNul, betclic.IsBestCoteExterieur));
            // The flags follow the best values: betclic holds the best home odds, winamax the best
            // draw and away odds.
            Assert.Equal((false, true, true), (winamax.IsBestCoteDomicile, winamax.IsBestCoteNul, winamax.IsBestCoteExterieur));
            Assert.False(match.Cotes[2].HasCoteNul);
            // A zero draw is shown as "-".
            Assert.Equal("-", match.Cotes[2].CoteNulAsString);
        }

        [Fact]
        public void AMatchWithMostlyTwoWayOddsIsPricedTwoWayWithoutADraw()
        {
            var match = new MatchViewModel("Nadal", "Federer", "22/12/2030");
            match.AddCote(1.6, 0, 2.3, "betclic");
            match.AddCote(1.7, 0, 2.2, "winamax");
            // Only unibet quotes a draw, so the match is two-way and that row is left out: its 1.9
            // and 3.0 are not taken as best odds, and its 9.0 draw is not flagged.
            match.AddCote(1.9, 9.0, 3.0, "unibet");
            Assert.True(match.IsMatch12);
            Assert.Equal((1.7, 0, 2.3), (match.BestCoteDomicileValue, match.BestCoteNulValue, match.BestCoteExterieurValue));
            Assert.False(match.Cotes[2].IsBestCoteNul);
            Assert.True(match.Cotes[0].IsBestCoteExterieur);
            // With 1.7 and 2.3 the formula gives about −2.25%, and Benefice stays empty.
            Assert.Equal("", match.Benefice);
        }

        [Fact]
        public void AMatchWithoutOddsHasMinusOneAsBestOddsAndNoBenefice()
        {
            var match = new MatchViewModel("Lille", "Lens", "20/12/2030");
            Assert.False(match.IsMatch1X2 || match.IsMatch12);
            // With no odds at all, the best home and away values are −1 and the draw 0, and
            // neither market applies.
            Assert.Equal((-1, 0, -1), (match.BestCoteDomicileValue, match.BestCoteNulValue, match.BestCoteExterieurValue));
            Assert.Equal("", match.Benefice);
        }

        [Fact]
        public async Task LoadCotesReadsATwoCellRowAsHomeAndAway()
        {
            var tennis = new SportViewModel(new AllSportsViewModel(), "tennis",
                new List<string> { "http://www.comparateur-de-cotes.fr/cotes/tennis/atp-paris" }, new List<string> { "ATP Paris" }).Championnats[0];
            await tennis.LoadMatchs();
            var nadal = (MatchViewModel)tennis.MatchsGroup.Single().Children.Single();
            // A row with two odds cells is read as home and away, with CoteNul 0.
            Assert.Equal(new[] { (1.6, 0.0, 2.3), (1.7, 0.0, 2.2) }, nadal.Cotes.Select(c => (c.CoteDomicile, c.CoteNul, c.CoteExterieur)));

            var turf = new SportViewModel(new AllSportsViewModel(), "turf",
                new List<string> { "http://www.comparateur-de-cotes.fr/cotes/turf/vincennes" }, new List<string> { "Prix de Vincennes" }).Championnats[0];
            await turf.LoadMatchs();
            var fireStar = (ChevalViewModel)turf.MatchsGroup.Single().Children[0];
            // A horse's odds rows get the same two-cell reading, with the site's name going to
            // NomSitePari.
            Assert.Equal(new[] { (4.5, 0.0, 1.8), (4.2, 0.0, 1.9) }, fireStar.Cotes.Select(c => (c.CoteDomicile, c.CoteNul, c.CoteExterieur)));
            Assert.Equal(new[] { "betclic", "winamax" }, fireStar.Cotes.Select(c => c.NomSitePari));
        }
    }

    public class CollectionRulesTests
    {
        [Fact]
        public void GroupCollectionKeepsTheOrderInWhichNamesAndItemsAppear()
        {
            var matchs = new[] { ("Lyon", "L1"), ("Chelsea", "PL"), ("Lille", "L1"), ("Milan", "SA") }
                .Select(m => new MatchViewModel(m.Item1, "X", "", m.Item2)).ToList();
            // Items are grouped by the property named in the string. Groups appear in the order of
            // their first item, and items keep their order, so L1 holds Lyon then Lille even
            // though Chelsea came between them.
            var groups = new GroupCollectionViewModel<MatchViewModel>(matchs, "ChampionnatName").Groups;
            Assert.Equal(new[] { "L1:Lyon,Lille", "PL:Chelsea", "SA:Milan" },
                groups.Select(g => g.GroupName + ":" + string.Join(",", g.Children.Select(m => m.EquipeDomicile.Name))));
        }

        [Fact]
        public void TopSportsFollowsTheFirstTwelveSportsThroughAddRemoveAndReset()
        {
            var allSports = new AllSportsViewModel();
            SportViewModel Sport(int i) => new SportViewModel(allSports, "sport" + i, new List<string>(), new List<string>());
            // Thirteen sports, so one falls outside the top twelve; after each insert, removal and
            // clear, TopSports must again equal the first twelve.
            for (var i = 0; i < 13; i++) allSports.Sports.Add(Sport(i));
            Assert.Equal(allSports.Sports.Take(12), allSports.TopSports);
            allSports.Sports.Insert(3, Sport(13));
            Assert.Equal(allSports.Sports.Take(12), allSports.TopSports);
            allSports.Sports.RemoveAt(0);
            Assert.Equal(allSports.Sports.Take(12), allSports.TopSports);
            allSports.Sports.Clear();
            Assert.Empty(allSports.TopSports);
        }

        [Fact]
        public void SelectionAndAddWithHandlerExtensions()
        {
            var items = new ObservableCollection<Node>();
            var changes = new List<string>();
            PropertyChangedEventHandler handler = (sender, e) => changes.Add(e.PropertyName);
            var first = new Node();
            // Add and AddRange with a handler subscribe it to each item's PropertyChanged.
            items.Add(first, handler);
            items.AddRange(new[] { new Node(), new Node() }, handler);
            Assert.False(items.HasSelected());
            items[2].IsSelected = true;
            Assert.True(items.HasSelected());
            Assert.Same(items[2], items.AllSelected().Single());
            first.OnPropertyChanged("Name");
            // Selecting the third item raises only IsSelected; the later Name change on the first
            // item raises IsDirty before Name.
            Assert.Equal(new[] { "IsSelected", "IsDirty", "Name" }, changes);
        }
    }

    public class FrameworkRulesTests
    {
        [Fact]
        public void APropertyChangeDirtiesButValidityAndSelectionDoNot()
        {
            var node = new Node();
            node.IsSelected = true;
            // Neither selection nor validity marks the node dirty; any other property change, here
            // ErrorMessage, does.
            node.SetValid(true);
            Assert.False(node.IsDirty);
            node.ErrorMessage = "erreur";
            Assert.True(node.IsDirty);
        }

        [Fact]
        public void AParentStaysDirtyWhileAnyChildIsDirty()
        {
            var parent = new Node();
            var a = new Node();
            var b = new Node();
            a.OnPropertyChanged("Name");
            b.OnPropertyChanged("Name");
            // Check records the child's dirty state: the parent stays dirty after a is clean
            // because b still is, and it becomes clean only once both are.
            parent.Check(a);
            parent.Check(b);
            a.IsDirty = false;
            parent.Check(a);
            Assert.True(parent.IsDirty);
            b.IsDirty = false;
            parent.Check(b);
            Assert.False(parent.IsDirty);
            // A null child changes nothing.
            parent.Check(null);
            Assert.False(parent.IsDirty);
        }

        [Fact]
        public void ACleanParentCleansItsDirtyChildren()
        {
            var parent = new Node();
            var child = new Node();
            child.OnPropertyChanged("Name");
            parent.Check(child);
            // Clean leaves a dirty child alone while the parent itself is dirty; once the parent
            // is clean, Clean clears the child.
            parent.Clean();
            Assert.True(child.IsDirty);
            parent.IsDirty = false;
            parent.Clean();
            Assert.False(child.IsDirty);
        }

        [Fact]
        public void RelayCommandCanExecuteFollowsItsPredicate()
        {
            object executed = null;
            // Without a predicate, CanExecute is always true; with one, it returns the predicate's
            // answer for the parameter.
            var always = new RelayCommand(p => executed = p);
            Assert.True(always.CanExecute(null));
            always.Execute(3);
            Assert.Equal(3, executed);
            var positive = new RelayCommand(p => { }, p => (int)p > 0);
            Assert.True(positive.CanExecute(1));
            Assert.False(positive.CanExecute(0));
            // A null action is refused when the command is constructed.
            Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
        }

        [Fact]
        public void HtmlHelperMatchesWholeAttributesAndConvertsText()
        {
            var doc = new HtmlDocument();
            doc.LoadHtml("<div class='sportdiv'>a</div><div class='sportdiv active'>b</div><p><b title='t'>x</b></p><i title='t'>y</i>");
            // The class must equal "sportdiv" exactly, so "sportdiv active" is not found.
            Assert.Equal("a", doc.FindSubElementsWithAttribute("div", "class", "sportdiv").Single().InnerText);
            Assert.Equal("y", HtmlHelper.FindNextSiblingWithAttribute(doc.DocumentNode.FirstChild, "i", "title", "t").InnerText);
            // The search goes into a sibling's descendants: b lies inside p and is not itself a
            // sibling of the first div.
            Assert.Equal("x", HtmlHelper.FindNextSiblingWithAttribute(doc.DocumentNode.FirstChild, "b", "title", "t").InnerText);
            Assert.Equal("x", HtmlHelper.FindNextElement(doc.DocumentNode.FirstChild, "b").InnerText);
            // Searching back from the last element skips the div whose class only contains
            // sportdiv.
            Assert.Equal("a", HtmlHelper.FindPreviousSiblingWithAttribute(doc.DocumentNode.LastChild, "div", "class", "sportdiv").InnerText);
            // Entities are decoded and the surrounding spaces trimmed.
            Assert.Equal("Lyon & Nice", "  Lyon &amp; Nice ".ConvertToText());
        }
    }

    /// <summary>
    /// Makes the protected members the tests need callable: Check reports a child to its parent,
    /// Clean runs CheckIsDirtyToFalse, and SetValid sets IsValid.
    /// </summary>
    class Node : ViewModelBase
    {
        public void Check(ViewModelBase child) => CheckDirtyAfterSubElementChanges(child);
        public void Clean() => CheckIsDirtyToFalse();
        public void SetValid(bool valid) => IsValid = valid;
    }
}
