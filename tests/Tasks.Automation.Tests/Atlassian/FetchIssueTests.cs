using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using Atlassian.Jira;
using Tasks.Automation.Atlassian;
using Xunit;

namespace Tasks.Automation.Tests.Atlassian
{
    public class FetchIssueTests
    {
        /// <summary>
        /// A fresh host for each test keeps the JiraServer state of one test apart from the others.
        /// </summary>
        private readonly string url = "https://jira-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".example.com";

        public FetchIssueTests()
        {
            var jira = new JiraServer(url);
            jira.AddUser("ann", "s3cret");
            // Keys are numbered per project in order of creation: OPS-1, OPS-2, DEV-1.
            jira.CreateIssue("OPS", "Disk full on build agent");
            jira.CreateIssue("OPS", "Renew TLS certificate");
            jira.CreateIssue("DEV", "Flaky login test");
        }

        private IDictionary<string, object> Fetch(string keys, string password = "s3cret")
        {
            return WorkflowRunner.Run(new FetchIssue(), new Dictionary<string, object>
            {
                { "Server", url + "/" }, { "Username", "ann" }, { "Password", password }, { "IssueKeys", keys }
            });
        }

        [Fact]
        public void FetchIssueReturnsEachIssueOfTheList()
        {
            // The duplicate DEV-1 yields one issue, and the issues follow the order of first
            // appearance.
            var fetched = Fetch("DEV-1,OPS-2,DEV-1");
            Assert.Equal(new[] { "DEV-1 Flaky login test", "OPS-2 Renew TLS certificate" },
                ((IEnumerable<Issue>)fetched["OutIssues"]).Select(i => i.Key + " " + i.Summary));
            // The client's Url keeps the trailing slash of Server.
            Assert.Equal(url + "/", ((Jira)fetched["OutJiraClient"]).Url);
        }

        [Fact]
        public void FetchIssueFailsAsJiraDoes()
        {
            // One unknown key fails the whole fetch, and the error comes wrapped in an
            // AggregateException.
            var unknown = Assert.Throws<AggregateException>(() => Fetch("OPS-1,OPS-9"));
            Assert.Contains("Issue Does Not Exist", unknown.InnerException.Message);
            var refused = Assert.Throws<AggregateException>(() => Fetch("OPS-1", "wrong"));
            Assert.IsType<AuthenticationException>(refused.InnerException);
        }
    }
}
