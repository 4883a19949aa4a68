// Stands in for Tweetinvi 0.9's enums, tweet model and search parameters (the enum names Hashtag and Link are
// singular, as the callers use them).
using System;
using System.Collections.Generic;

namespace Tweetinvi.Core.Enum
{
    public enum SearchResultType
    {
        Mixed,
        Recent,
        Popular
    }

    public enum DistanceMeasure
    {
        Kilometers,
        Miles
    }

    [Flags]
    public enum TweetSearchFilters
    {
        None = 0,
        Hashtag = 1,
        Images = 2,
        Link = 4,
        News = 8,
        Replies = 16,
        Verified = 32,
        Videos = 64
    }
}

namespace Tweetinvi.Core.Interfaces
{
    public interface ITweet
    {
        long Id { get; }
        string Text { get; }
        DateTime CreatedAt { get; }
    }
}

namespace Tweetinvi.Core.Interfaces.Models.Parameters
{
    using Tweetinvi.Core.Enum;

    public interface ICustomRequestParameters
    {
        void AddCustomQueryParameter(string name, string value);
    }

    public interface ITweetSearchParameters
    {
        string SearchQuery { get; }
        SearchResultType SearchType { get; set; }
        int MaximumNumberOfResults { get; set; }
        DateTime Until { get; set; }
        DateTime Since { get; set; }
        TweetSearchFilters Filters { get; set; }
        bool HasGeoCode { get; }
        void SetGeoCode(double longitude, double latitude, double radius, DistanceMeasure measure);
    }

    public interface ISearchQueryParameterGenerator
    {
        ITweetSearchParameters CreateSearchTweetParameter(string query);
    }
}

namespace Tweetinvi.Logic
{
    using Tweetinvi.Core.Enum;
    using Tweetinvi.Core.Interfaces;
    using Tweetinvi.Core.Interfaces.Models.Parameters;

    public class Tweet : ITweet
    {
        public long Id { get; set; }
        public string Text { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    public class TweetSearchParameters : ITweetSearchParameters, ICustomRequestParameters, ISearchQueryParameterGenerator
    {
        public TweetSearchParameters(string query)
        {
            SearchQuery = query;
            SearchType = SearchResultType.Popular;
            MaximumNumberOfResults = 100;
            CustomQueryParameters = new List<KeyValuePair<string, string>>();
        }

        public string SearchQuery { get; private set; }
        public SearchResultType SearchType { get; set; }
        public int MaximumNumberOfResults { get; set; }
        public DateTime Until { get; set; }
        public DateTime Since { get; set; }
        public TweetSearchFilters Filters { get; set; }
        public bool HasGeoCode { get; private set; }
        public List<KeyValuePair<string, string>> CustomQueryParameters { get; private set; }

        /// <summary>
        /// Only HasGeoCode is recorded here, and the coordinates, radius and unit are dropped.
        /// Tweetinvi keeps them as the parameters' geo code and sends them with the search.
        /// </summary>
        public void SetGeoCode(double longitude, double latitude, double radius, DistanceMeasure measure)
        {
            HasGeoCode = true;
        }

        public void AddCustomQueryParameter(string name, string value)
        {
            CustomQueryParameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public ITweetSearchParameters CreateSearchTweetParameter(string query)
        {
            return new TweetSearchParameters(query);
        }
    }
}
