using System;
using System.Collections.Generic;
using System.Linq;
using Tasks.Automation.Twitter;
using Tweetinvi.Core.Interfaces;
using Xunit;

namespace Tasks.Automation.Tests.Twitter
{
    public class TwitterTests
    {
        [Fact]
        public void PublishedTweetsAreFoundBySearch()
        {
            // A random tag per run keeps tweets from earlier runs out of the searches.
            var tag = "release" + Guid.NewGuid().ToString("N").Substring(0, 8);
            WorkflowRunner.Run(new TwitterAuthenticate(), new Dictionary<string, object>
            {
                { "AccessToken", "1234-access" }, { "AccessSecret", "access-secret" }, { "ConsumerKey", "consumer" }, { "ConsumerSecret", "consumer-secret" }
            });
            foreach (var text in new[] { tag + " 2.0 is out #" + tag, tag + " notes at https://example.com/notes", "unrelated news", tag + " candidate withdrawn" })
            {
                WorkflowRunner.Run(new TwitterPublish(), new Dictionary<string, object> { { "Tweet", text } });
            }

            Func<Dictionary<string, object>, List<string>> search = inputs =>
                ((List<ITweet>)WorkflowRunner.Run(new TwitterSearch(), inputs)["ResultTweets"]).Select(t => t.Text).ToList();

            // "-withdrawn" drops the last tweet, "unrelated news" lacks the tag, and results come
            // newest first.
            Assert.Equal(new[] { tag + " notes at https://example.com/notes", tag + " 2.0 is out #" + tag },
                search(new Dictionary<string, object> { { "SearchQuery", tag + " -withdrawn" }, { "MaximumResultCount", 10 }, { "SearchType", "recent" } }));
            // The hashtags filter keeps only the tweet that carries "#" plus the tag.
            Assert.Equal(new[] { tag + " 2.0 is out #" + tag },
                search(new Dictionary<string, object> { { "SearchQuery", tag }, { "MaximumResultCount", 10 }, { "TweetFilters", "hashtags" } }));
            // With one result allowed, the newest matching tweet is returned: the last one
            // published.
            Assert.Equal(new[] { tag + " candidate withdrawn" },
                search(new Dictionary<string, object> { { "SearchQuery", tag }, { "MaximumResultCount", 1 }, { "DateSince", (DateTime?)DateTime.UtcNow.AddDays(-1) } }));
        }
    }
}
