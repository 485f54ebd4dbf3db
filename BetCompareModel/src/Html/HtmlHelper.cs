/*
 * Fetches a web page into an HtmlAgilityPack document and searches its node tree by element name
 * and exact attribute value. GetHtmlDocument is the only entry point that touches the network. It
 * reports failure only through a null return and the static _responseBody text, so callers test
 * for null and read that field for the reason. The Find helpers are tree walks that return null or
 * an empty list when nothing matches.
 */
namespace BetCompareModel.Html
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using HtmlAgilityPack;

	public static class HtmlHelper
	{
		/// <summary>
		/// This field is shared by every caller. Each GetHtmlDocument call resets it to empty and
		/// overwrites it on failure, so concurrent fetches can overwrite each other's message.
		/// </summary>
		public static string _responseBody;
		public static IAsyncResult _asyncResult;

		public static async Task<HtmlDocument> GetHtmlDocument(string webpageUrl)
		{
			// A malformed or relative address makes the Uri constructor throw before the try
			// block, so that exception reaches the caller instead of producing a null result.
			var uri = new Uri(webpageUrl);
			var webRequest = System.Net.HttpWebRequest.CreateHttp(uri);
			webRequest.Headers["iso-8859-1"] = "utf-8";
			_responseBody = string.Empty;
			try
			{
				// FromAsync turns the Begin/End GetResponse pair into an awaitable task. The
				// nested usings dispose the reader, stream and response once the body has been
				// read.
				using (var response =
				    await Task<System.Net.WebResponse>.Factory.FromAsync(
				        webRequest.BeginGetResponse, webRequest.EndGetResponse, null))
				using (var stream = response.GetResponseStream())
				using (var sr = new System.IO.StreamReader(stream))
				{
					// The whole body is read into memory before parsing. The reader decodes it as
					// UTF-8 unless a byte-order mark says otherwise.
					var webpageAsString = await sr.ReadToEndAsync();
					var doc = new HtmlAgilityPack.HtmlDocument();
					doc.LoadHtml(webpageAsString);
					return doc;
				}
			}
			catch (Exception exc)
			{
				// Every exception lands here, including HTTP error statuses that GetResponse
				// raises as WebException, and the method then falls through to return null.
				_responseBody = "Failed to send push to Omlet. Class: " + exc.GetType().Name + ", Msg: " + exc.Message;
			}

			return null;
		}

		private static void ReadWebRequestCallback(IAsyncResult callbackResult)
		{
			// The request itself must have been passed as the state object to BeginGetResponse;
			// any other state makes this cast throw.
			var webRequest = (System.Net.HttpWebRequest) callbackResult.AsyncState;
			var webResponse = (System.Net.HttpWebResponse) webRequest.EndGetResponse(callbackResult);
			using (var streamReader = new System.IO.StreamReader(webResponse.GetResponseStream()))
			{
				_responseBody = streamReader.ReadToEnd();
			}
		}

		/// <summary>
		/// Checks only earlier siblings at the same level, nearest first, without descending into
		/// them. The attribute value must match exactly.
		/// </summary>
		public static HtmlNode FindPreviousSiblingWithAttribute(HtmlNode node, string elementTypeName, string attributeName, string attributeValue)
		{
			for (node = node.PreviousSibling; node != null; node = node.PreviousSibling)
			{
				if (node.Name == elementTypeName && node.Attributes != null &&
				    node.Attributes[attributeName] != null && node.Attributes[attributeName].Value == attributeValue)
					return node;
			}

			return null;
		}

		/// <summary>
		/// Depth-first: each later sibling is tested before its own subtree, in document order, so a
		/// match inside an earlier sibling wins over a later sibling.
		/// </summary>
		public static HtmlNode FindNextSiblingWithAttribute(HtmlNode node, string elementTypeName, string attributeName, string attributeValue)
		{
			for (node = node.NextSibling; node != null; node = node.NextSibling)
			{
				if (node.Name == elementTypeName && node.Attributes != null &&
				    node.Attributes[attributeName] != null && node.Attributes[attributeName].Value == attributeValue)
					return node;
				if (node.FirstChild != null)
				{
					var childNode = node.Descendants().FirstOrDefault(n => n.Name == elementTypeName && n.Attributes != null &&
					    n.Attributes[attributeName] != null && n.Attributes[attributeName].Value == attributeValue);
					if (childNode != null)
						return childNode;
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the same walk as FindNextSiblingWithAttribute but matches on element name alone. It
		/// returns the first later sibling with that name, or the first such element inside one.
		/// </summary>
		public static HtmlNode FindNextElement(HtmlNode node, string elementTypeName)
		{
			for (node = node.NextSibling; node != null; node = node.NextSibling)
			{
				if (node.Name == elementTypeName && node.Attributes != null)
					return node;
				if (node.FirstChild != null)
				{
					var childNode = node.Descendants().FirstOrDefault(n => n.Name == elementTypeName && n.Attributes != null);
					if (childNode != null)
						return childNode;
				}
			}

			return null;
		}

		/// <summary>
		/// This extension starts the search at the document root, so every element in the page is a
		/// candidate.
		/// </summary>
		public static List<HtmlNode> FindSubElementsWithAttribute(this HtmlDocument doc, string elementTypeName, string attributeName,
		                                                          string attributeValue)
		{
			HtmlNode node = doc.DocumentNode;
			return FindSubElementsWithAttribute(node, elementTypeName, attributeName, attributeValue);
		}

		/// <summary>
		/// Descendants searches at every depth, and the matches are copied into a list at once.
		/// When none exist, the result is an empty list, not null.
		/// </summary>
		public static List<HtmlNode> FindSubElements(HtmlNode node, string elementTypeName)
		{
			return new List<HtmlNode>(node.Descendants(elementTypeName));
		}

		public static List<HtmlNode> FindSubElementsWithAttribute(this HtmlNode node, string elementTypeName, string attributeName,
		                                                          string attributeValue)
		{
			// Elements lacking the attribute are dropped first, so the value comparison below
			// never reads a null attribute. Both filters stay lazy until the list constructor
			// enumerates them.
			var nodesWithAttribute = node.Descendants(elementTypeName)
			                             .Where(n => n.Attributes != null && n.Attributes[attributeName] != null);
			var nodesWithCorrectAttribute = nodesWithAttribute.Where(n => n.Attributes[attributeName].Value == attributeValue);
			var nodes = new List<HtmlNode>(nodesWithCorrectAttribute);
			return nodes;
		}

		/// <summary>
		/// Trims first, then decodes entities, so "  a &amp;amp; b " becomes "a &amp; b". A null
		/// string throws on Trim.
		/// </summary>
		public static string ConvertToText(this string text){
			return System.Net.WebUtility.HtmlDecode(text.Trim());
		}
	}
}
