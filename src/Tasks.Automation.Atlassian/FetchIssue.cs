using System;
using System.Collections.Generic;
using System.Linq;
using Atlassian.Jira;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.Atlassian
{
    /// <summary>
    /// Fetches Jira issues by key and returns them together with the client that was used.
    /// </summary>
    public class FetchIssue : VIPNativeActivity
    {
        [Category("Input Properties")]
        public InArgument<string> Server { get; set; }
        [Category("Input Properties")]
        public InArgument<string> Username { get; set; }
        [Category("Input Properties")]
        public InArgument<string> Password { get; set; }
        [Description("Comma separated list of issues keys")]
        [Category("Input Properties")]
        public InArgument<string> IssueKeys { get; set; }
        [Category("Input Properties")]
        public InArgument<JiraRestClientSettings> RestClientSettings { get; set; }

        [Category("Output Properties")]
        public OutArgument<Jira> OutJiraClient { get; set; }

        [Category("Output Properties")]
        public OutArgument<IEnumerable<Issue>> OutIssues { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var client = Jira.CreateRestClient(this.Server.Get(context), this.Username.Get(context), this.Password.Get(context), this.RestClientSettings.Get(context));
            var issues = new List<Issue>();
            // Keys are split on commas, with empty entries dropped and duplicates removed:
            // "A-1,,A-1,B-2" fetches A-1 and B-2. Entries are not trimmed, so " B-2" is a separate
            // key.
            var issueKeys = this.IssueKeys.Get(context).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Distinct();
            foreach (var issueKey in issueKeys)
            {
                var task = client.Issues.GetIssueAsync(issueKey);
                try
                {
                    // Blocks on each fetch, one key at a time. The first failure ends the activity
                    // before any output is set.
                    task.Wait();
                    var issue = task.Result;
                    issues.Add(issue);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            this.OutIssues.Set(context, issues.AsEnumerable());
            // The client is returned so that later activities can reuse the same server and
            // credentials.
            this.OutJiraClient.Set(context, client);
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
