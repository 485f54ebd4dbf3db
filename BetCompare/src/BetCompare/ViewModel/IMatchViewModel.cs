/*
 * Declares the members a match view model exposes: the BestCote values, Cotes and CotesWithNul,
 * date, sport and championnat text, a Height, OnPropertyChanged, and LoadCotes, which receives an
 * HtmlAgilityPack node.
 */
using System.Collections.Generic;
using HtmlAgilityPack;

namespace BetCompare.ViewModel
{
    public interface IMatchViewModel
    {
        double BestCoteDomicileValue { get; }
        double BestCoteExterieurValue { get; }
        double BestCoteNulValue { get; }
        List<CoteViewModel> Cotes { get; set; }
        IEnumerable<CoteViewModel> CotesWithNul { get; }
        string ShortDate { get; }
        string SportLogoSourcePath { get; set; }

        string ChampionnatName { get; set; }
        double Height { get; }
        ChampionnatViewModel Championnat { get; }
        void OnPropertyChanged(string property);
        void LoadCotes(HtmlNode htmlNode);

        string Category { get; }


        string Date { get; set; }


        string SportName { get; set; }

        string Match { get; set; }

        string PronoText { get; }

        string IDFDJText { get; }



    }
}
