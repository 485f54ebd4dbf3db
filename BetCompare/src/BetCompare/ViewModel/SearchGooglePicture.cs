using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BetCompare.ViewModel
{
    public class SearchResult
    {
        public string ImageUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public int ThumbnailWidth { get; set; }
        public int ThumbnailHeight { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public int ImageSize { get; set; }
    }
    public partial class SearchGooglePicture
    {
        public const int MAX_RESULTS = 1000;
        //API Results returns a maximum of 20 results, per call
        private const int RESULTS_PER_QUERY = 20;

        private SearchGooglePicture()
        {
            //hide the constructor, we handle the object internally
        }

        /// <summary>
        /// The total number of results available for your query. As with the web search interface, the API caps this at 1000 results.
        /// </summary>
        public int TotalResultsAvailable
        { get; set; }

        /// <summary>
        /// A collection of SearchResult objects representing the image results for the query
        /// </summary>
        public List<SearchResult> Results
        { get; set; }

        public static Task<SearchGooglePicture> SearchImages(string query, int startPosition, int resultsRequested, bool filterSimilarResults)
        {
            return SearchImages(query, startPosition, resultsRequested, filterSimilarResults, SafeSearchFiltering.Moderate);
        }

        public static async Task<SearchGooglePicture> SearchImages(string query, int startPosition, int resultsRequested, bool filterSimilarResults, SafeSearchFiltering safeSearch)
        {
            string faultString;
            SearchGooglePicture igr = new SearchGooglePicture();
            igr.Results = new List<SearchResult>();

            //ensure that the startPosition and resultsRequested do not
            //exceed 1000
            if ((startPosition - 1) + resultsRequested > SearchGooglePicture.MAX_RESULTS)
            {
                resultsRequested = (SearchGooglePicture.MAX_RESULTS - startPosition) + 1;
            }
            int currentPosition = startPosition;

            int resultsRemaining = resultsRequested;


            while (resultsRemaining > 0)
            {
                int resultsInPage = 0;
                string safeString;

                switch (safeSearch)
                {
                    case SafeSearchFiltering.Off:
                        safeString = "off";
                        break;
                    case SafeSearchFiltering.Moderate:
                        safeString = "moderate";
                        break;
                    case SafeSearchFiltering.Active:
                        safeString = "active";
                        break;
                    default:
                        safeString = String.Empty;
                        break;
                }
                string imgType = "";
                string imgSize = "";
                string filter = (filterSimilarResults ? "1" : "0");


                //perform the request
                string uri =
                    String.Format("https://ajax.googleapis.com/ajax/services/search/images?v=1.0&q={0}&start={1}&userip={2}&rsz={3}&safe={4}&imgtype={5}&filter={6}&imgsz={7}",
                    Uri.EscapeDataString(query), //search term
                    currentPosition,        //start position
                    GetUserIP(),            //IP of user
                    RESULTS_PER_QUERY,      //no of results to return
                    safeString,             //safe search option
                    imgType,                //image type option
                    filter,//filter simillar results
                    imgSize                //first search
                    );

                //call the search service
                WebRequest request = HttpWebRequest.Create(uri);
                using WebResponse response = await request.GetResponseAsync();
                using Stream stream = response.GetResponseStream();
                using StreamReader reader = new StreamReader(stream);

                //get the response
                string content = await reader.ReadToEndAsync();

                //regex to parse the JSON result
                Regex regex;

                //get the image data
                regex = new Regex("\"GsearchResultClass\":\"GimageSearch\",\"unescapedUrl\":\"(.*?)\"");
                var matchCollection = regex.Matches(content);
                foreach (Match match in matchCollection)
                {
                    resultsInPage++;
                    SearchResult result = new SearchResult();
                    result.ImageUrl = match.Groups[1].Value.Replace(@"\u0026", "&");
                    igr.Results.Add(result);
                }

                //get the sizes
                regex = new Regex("\"width\":\"(.*?)\",\"height\":\"(.*?)\"");
                matchCollection = regex.Matches(content);
                // Size matches are assigned starting at the first result added from this page. The
                // lists are kept in step purely by match order, and extra matches are ignored.
                int index = igr.Results.Count - resultsInPage;
                foreach (Match match in matchCollection.Cast<Match>().Take(resultsInPage))
                {
                    igr.Results[index].ImageWidth = Int32.Parse(match.Groups[1].Value);
                    igr.Results[index].ImageHeight = Int32.Parse(match.Groups[2].Value);
                    index++;
                }

                //get the sizeInBytes
                regex = new Regex("\"imageSize\":\"(.*?)\"");
                matchCollection = regex.Matches(content);
                index = igr.Results.Count - resultsInPage;
                foreach (Match match in matchCollection.Cast<Match>().Take(resultsInPage))
                {
                    igr.Results[index].ImageSize = Int32.Parse(match.Groups[1].Value);
                    index++;
                }

                //get the thumbnail urls
                regex = new Regex("\"tbUrl\":\"(.*?)\"},\"width\":\"(.*?)\",\"height\":\"(.*?)\"");
                matchCollection = regex.Matches(content);
                index = igr.Results.Count - resultsInPage;
                foreach (Match match in matchCollection.Cast<Match>().Take(resultsInPage))
                {
                    igr.Results[index].ThumbnailUrl = match.Groups[1].Value;
                    igr.Results[index].ThumbnailWidth = Int32.Parse(match.Groups[2].Value);
                    igr.Results[index].ThumbnailHeight = Int32.Parse(match.Groups[3].Value);
                    index++;
                }

                //get the total results
                regex = new Regex("\"cursor\":{\"resultCount\":\"([0-9,]+)\"");
                Match match2 = regex.Match(content);
                if (match2.Captures.Count != 0)
                {
                    string tot = match2.Groups[1].Value;
                    tot = tot.Replace(",", "");
                    igr.TotalResultsAvailable = Int32.Parse(tot);
                }

                //get fault string
                regex = new Regex("\"responseDetails\": \"(.*?)\"");
                match2 = regex.Match(content);
                if (match2.Captures.Count != 0)
                {
                    faultString = match2.Groups[1].Value;
                }
                else
                {
                    faultString = "OK";
                }

                switch (faultString)
                {
                    case "OK":
                        //go and do the same all over again (if necessary)
                        resultsRemaining -= RESULTS_PER_QUERY;
                        currentPosition += RESULTS_PER_QUERY;
                        //the API limits page size to 20 results
                        resultsRequested = Math.Min(resultsRequested, igr.TotalResultsAvailable);
                        resultsRequested = Math.Min(resultsRequested, MAX_RESULTS);
                        // An empty page stops the loop, so it cannot keep requesting pages when no
                        // more results come back.
                        if (resultsInPage == 0)
                        {
                            resultsRemaining = 0;
                        }
                        else
                        {
                            // The results gathered so far are subtracted from the total requested,
                            // so another page follows only while they fall short of the request.
                            resultsRemaining = resultsRequested - igr.Results.Count;
                        }
                        break;
                    default:
                        //bail out when we have an error string
                        resultsRemaining = 0;
                        break;
                }

            }

            return igr;
        }

        /// <summary>
        /// This device's IPv4 address as text, for the search's userip parameter.
        /// </summary>
        private static string GetUserIP()
        {
            return Dns.GetHostAddresses(Dns.GetHostName())
                .FirstOrDefault(address => address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.ToString();
        }
    }

}
