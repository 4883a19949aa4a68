using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Tasks.Automation.Common;
using Tweetinvi;
using Tweetinvi.Core.Enum;
using Tweetinvi.Core.Interfaces;
using Tweetinvi.Core.Interfaces.Models.Parameters;

namespace Tasks.Automation.Twitter
{
    /// <summary>
    /// Searches tweets with a query and optional type, dates, geo code, filters and extra query
    /// parameters. It returns a list that is empty, not null, when nothing comes back.
    /// </summary>
    public class TwitterSearch : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> SearchQuery { get; set; }

        [Description("Search type can me Mixed, Popular or Recent. Default is Popular")]
        [Category("Input Properties")]
        public InArgument<string> SearchType { get; set; }

        [RequiredArgument]
        [Description("Limit number of results to")]
        [Category("Input Properties")]
        public InArgument<int> MaximumResultCount { get; set; }

        [Category("Input Properties")]
        public InArgument<DateTime?> DateUntil { get; set; }

        [Category("Input Properties")]
        public InArgument<DateTime?> DateSince { get; set; }

        [Category("Input Properties")]
        public InArgument<double> GeoCodeLatitude { get; set; }

        [Category("Input Properties")]
        public InArgument<double> GeoCodeLongitude { get; set; }

        [Category("Input Properties")]
        public InArgument<double> GeoCodeRadius { get; set; }

        [Description("Geo Code Distance Measure can me KM or Miles.")]
        [Category("Input Properties")]
        public InArgument<string> GeoCodeDistanceMeasure { get; set; }

        [Description("Specify comma separated values for filters")]
        [Category("Input Properties")]
        public InArgument<string> TweetFilters { get; set; }

        [Description("Specify custom query parameters for search. E.g. name=value;name1=value1;")]
        [Category("Input Properties")]
        public InArgument<string> CustomQueryParameters { get; set; }

        [Category("Output Properties")]
        public OutArgument<List<ITweet>> ResultTweets { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var parameter = Tweetinvi.Search.SearchQueryParameterGenerator.CreateSearchTweetParameter(this.SearchQuery.Get(context));
            // A null SearchType leaves the library default. Any other value that is not "mixed" or
            // "recent", including an empty string, becomes Popular.
            if (this.SearchType.Get(context) != null)
            {
                if (this.SearchType.Get(context).ToLower() == "mixed")
                {
                    parameter.SearchType = SearchResultType.Mixed;
                }
                else if(this.SearchType.Get(context).ToLower() == "recent")
                {
                    parameter.SearchType = SearchResultType.Recent;
                }
                else
                {
                    parameter.SearchType = SearchResultType.Popular;
                }
            }
            // The count is passed as given, with no range check.
            parameter.MaximumNumberOfResults = this.MaximumResultCount.Get(context);
            if (this.DateUntil.Get(context) != null)
            {
                // The null check above means GetValueOrDefault always returns the given date here.
                parameter.Until = this.DateUntil.Get(context).GetValueOrDefault();
            }

            if (this.DateSince.Get(context) != null)
            {
                parameter.Since = this.DateSince.Get(context).GetValueOrDefault();
            }

            // The geo code is set only for "km" or "miles" in any case. Other values are skipped
            // without a message, and latitude, longitude and radius are then ignored.
            if (!String.IsNullOrEmpty(this.GeoCodeDistanceMeasure.Get(context)))
            {
                bool canSetGeoCode = false;
                DistanceMeasure distanceMeasure = DistanceMeasure.Kilometers;
                if (this.GeoCodeDistanceMeasure.Get(context).ToLower() == "km")
                {
                    canSetGeoCode = true;
                    distanceMeasure = DistanceMeasure.Kilometers;
                }
                else if (this.GeoCodeDistanceMeasure.Get(context).ToLower() == "miles")
                {
                    canSetGeoCode = true;
                    distanceMeasure = DistanceMeasure.Miles;
                }

                if (canSetGeoCode)
                {
                    parameter.SetGeoCode(this.GeoCodeLongitude.Get(context),
                                         this.GeoCodeLatitude.Get(context),
                                         this.GeoCodeRadius.Get(context),
                                         distanceMeasure);
                }
            }

            if (!string.IsNullOrEmpty(this.TweetFilters.Get(context)))
            {
                // Entries are trimmed and compared case-insensitively, and matches are OR-ed
                // together. E.g. "images, links" gives Images | Link. Unknown names are ignored.
                TweetSearchFilters filters = TweetSearchFilters.None;
                foreach (var filter in this.TweetFilters.Get(context).Split(",".ToCharArray()))
                {
                    switch (filter.Trim().ToLower())
                    {
                        case "hashtags":
                            {
                                filters = filters | TweetSearchFilters.Hashtag;
                                break;
                            }
                        case "images":
                            {
                                filters = filters | TweetSearchFilters.Images;
                                break;
                            }
                        case "links":
                            {
                                filters = filters | TweetSearchFilters.Link;
                                break;
                            }
                        case "news":
                            {
                                filters = filters | TweetSearchFilters.News;
                                break;
                            }
                        case "none":
                            {
                                filters = filters | TweetSearchFilters.None;
                                break;
                            }
                        case "replies":
                            {
                                filters = filters | TweetSearchFilters.Replies;
                                break;
                            }
                        case "verified":
                            {
                                filters = filters | TweetSearchFilters.Verified;
                                break;
                            }
                        case "videos":
                            {
                                filters = filters | TweetSearchFilters.Videos;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                // Filters are assigned whenever TweetFilters is non-empty, even if no entry
                // matched.
                parameter.Filters = filters;
            }
            if (!String.IsNullOrEmpty(this.CustomQueryParameters.Get(context)))
            {
                // Pairs are split on ";" first, then "&semi&" restores a literal semicolon. E.g.
                // "a=1;b=x&semi&y" adds a=1 and b=x;y.
                foreach (var parameterSet in this.CustomQueryParameters.Get(context).Split(";".ToCharArray()))
                {
                    string p = parameterSet.Replace("&semi&", ";");
                    // An entry needs exactly one "=", so values cannot contain "=". The trailing
                    // ";" in the documented example leaves an empty last entry, which is logged
                    // and ends the loop after the real pairs.
                    if(p.Split("=".ToCharArray()).Length == 2)
                    {
                        string name = p.Split("=".ToCharArray())[0];
                        string value = p.Split("=".ToCharArray())[1];
                        ((ICustomRequestParameters)parameter).AddCustomQueryParameter(name, value);
                    }
                    else
                    {
                        Logger.LogMessage("Invalid name value pair at - {0}", p);
                        // The first malformed entry stops the loop. Pairs before it stay added,
                        // and later ones are skipped.
                        break;
                    }
                }
            }
            var tweets = Tweetinvi.Search.SearchTweets(parameter);
            List<ITweet> searchResults = new List<ITweet>();
            // A null result gives an empty list, so ResultTweets is never set to null.
            if(tweets != null)
            {
                searchResults = tweets.ToList();
            }
            this.ResultTweets.Set(context, searchResults);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

    }
}
