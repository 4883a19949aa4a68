// Stands in for Tweetinvi 0.9's static entry points (TwitterCredentials, Tweet, Search) and for the Twitter service:
// the credentials are process-wide, published tweets are kept in memory, and a search reads them as Twitter does
// (every query word, "-word" excluded, since/until dates, filter:* terms, newest first). No tweet here is liked,
// retweeted or placed, so popular and mixed results come in the same order as recent ones and a geo-coded search
// finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Tweetinvi.Core.Enum;
using Tweetinvi.Core.Interfaces;
using Tweetinvi.Core.Interfaces.Models.Parameters;
using Tweetinvi.Logic;

namespace Tweetinvi
{
    public static class TwitterCredentials
    {
        private static string[] credentials;

        public static void SetCredentials(string accessToken, string accessSecret, string consumerKey, string consumerSecret)
        {
            var keys = new[] { accessToken, accessSecret, consumerKey, consumerSecret };
            credentials = keys.Any(string.IsNullOrEmpty) ? null : keys;
        }

        internal static void Check()
        {
            if (credentials == null)
            {
                throw new InvalidOperationException("Bad Authentication data. (code 215)");
            }
        }
    }

    public static class Tweet
    {
        internal static readonly List<ITweet> Timeline = new List<ITweet>();

        public static ITweet PublishTweet(string text)
        {
            TwitterCredentials.Check();
            if (string.IsNullOrEmpty(text) || text.Length > 280)
            {
                throw new ArgumentException("Tweet text must have 1 to 280 characters.");
            }
            lock (Timeline)
            {
                var tweet = new Logic.Tweet { Id = Timeline.Count + 1, Text = text, CreatedAt = DateTime.UtcNow };
                Timeline.Add(tweet);
                return tweet;
            }
        }
    }

    public static class Search
    {
        /// <summary>
        /// Images, News, Verified and Videos never match here, because these tweets carry only
        /// text. On Twitter they select tweets by media, news source or verified author.
        /// </summary>
        private static readonly Dictionary<TweetSearchFilters, Func<string, bool>> FilterRules = new Dictionary<TweetSearchFilters, Func<string, bool>>
        {
            { TweetSearchFilters.Hashtag, t => t.Split(' ').Any(w => w.Length > 1 && w[0] == '#') },
            { TweetSearchFilters.Link, t => t.Contains("http://") || t.Contains("https://") },
            { TweetSearchFilters.Replies, t => t.StartsWith("@") },
            { TweetSearchFilters.Images, t => false },
            { TweetSearchFilters.News, t => false },
            { TweetSearchFilters.Verified, t => false },
            { TweetSearchFilters.Videos, t => false }
        };

        public static ISearchQueryParameterGenerator SearchQueryParameterGenerator
        {
            get { return new TweetSearchParameters(null); }
        }

        public static IEnumerable<ITweet> SearchTweets(ITweetSearchParameters parameters)
        {
            TwitterCredentials.Check();
            var words = (parameters.SearchQuery ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<ITweet> tweets;
            lock (Tweet.Timeline)
            {
                tweets = Tweet.Timeline.ToList();
            }
            var found = tweets.Where(t => !parameters.HasGeoCode
                && words.All(w => w.StartsWith("-") ? !Has(t.Text, w.Substring(1)) : Has(t.Text, w))
                && (parameters.Since == default(DateTime) || t.CreatedAt.Date >= parameters.Since.Date)
                && (parameters.Until == default(DateTime) || t.CreatedAt.Date < parameters.Until.Date)
                && FilterRules.All(f => !parameters.Filters.HasFlag(f.Key) || f.Value(t.Text)))
                .OrderByDescending(t => t.Id);
            return parameters.MaximumNumberOfResults > 0 ? found.Take(parameters.MaximumNumberOfResults).ToList() : found.ToList();
        }

        /// <summary>
        /// A word matches anywhere inside the text, ignoring case, so "cat" also finds "concat".
        /// Twitter's search matches whole terms.
        /// </summary>
        private static bool Has(string text, string word)
        {
            return text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
