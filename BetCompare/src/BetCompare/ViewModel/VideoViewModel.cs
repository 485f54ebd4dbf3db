/*
 * Holds the data for one scraped video; YoutubeId is set only for sources containing "youtube".
 */
namespace BetCompare.ViewModel
{
    public class VideoViewModel
    {
        public string Titre { get; set; }

        public string VideoUrl { get; set; }

        public string YoutubeId { get; set; }

        public string UrlImage { get; set; }

    }
}
