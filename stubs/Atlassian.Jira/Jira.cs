// Stands in for Atlassian.SDK's Jira REST client (Jira.CreateRestClient, Issues.GetIssueAsync) and for the Jira
// server it talks to: JiraServer holds the users and issues of one server URL in memory and answers as Jira's REST
// API does (a wrong user or password is refused, an unknown key is not found).
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Atlassian.Jira
{
    /// <summary>
    /// Empty here, while the real settings class carries client options; none of them has any
    /// effect in this stub.
    /// </summary>
    public class JiraRestClientSettings
    {
    }

    public class Issue
    {
        public string Key { get; set; }
        public string Project { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
    }

    public class JiraServer
    {
        private static readonly Dictionary<string, JiraServer> servers = new Dictionary<string, JiraServer>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> users = new Dictionary<string, string>();
        private readonly Dictionary<string, Issue> issues = new Dictionary<string, Issue>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> lastNumbers = new Dictionary<string, int>();

        public JiraServer(string url)
        {
            lock (servers)
            {
                servers[url.TrimEnd('/')] = this;
            }
        }

        public void AddUser(string username, string password)
        {
            lock (this)
            {
                users[username] = password;
            }
        }

        /// <summary>
        /// Creates an issue in the project and returns its key.
        /// </summary>
        public string CreateIssue(string project, string summary, string description = null)
        {
            lock (this)
            {
                int number;
                lastNumbers.TryGetValue(project, out number);
                lastNumbers[project] = ++number;
                var key = project + "-" + number;
                issues[key] = new Issue { Key = key, Project = project, Summary = summary, Description = description };
                return key;
            }
        }

        internal static JiraServer At(string url)
        {
            lock (servers)
            {
                JiraServer server;
                return url != null && servers.TryGetValue(url.TrimEnd('/'), out server) ? server : null;
            }
        }

        internal Issue GetIssue(string username, string password, string key)
        {
            lock (this)
            {
                string known;
                if (username == null || !users.TryGetValue(username, out known) || known != password)
                {
                    throw new AuthenticationException("Response Content: Unauthorized (401)");
                }
                Issue issue;
                if (!issues.TryGetValue(key.Trim(), out issue))
                {
                    throw new InvalidOperationException("Response Status Code: 404. Response Content: {\"errorMessages\":[\"Issue Does Not Exist\"],\"errors\":{}}");
                }
                return issue;
            }
        }
    }

    public class IssueService
    {
        private readonly Jira jira;

        internal IssueService(Jira jira)
        {
            this.jira = jira;
        }

        public Task<Issue> GetIssueAsync(string issueKey)
        {
            return Task.Run(() =>
            {
                var server = JiraServer.At(jira.Url);
                if (server == null)
                {
                    throw new System.Net.WebException("Unable to connect to the remote server");
                }
                return server.GetIssue(jira.Username, jira.Password, issueKey);
            });
        }
    }

    public class Jira
    {
        private Jira(string url, string username, string password)
        {
            Url = url;
            Username = username;
            Password = password;
            Issues = new IssueService(this);
        }

        public string Url { get; private set; }
        internal string Username { get; private set; }
        internal string Password { get; private set; }
        public IssueService Issues { get; private set; }

        public static Jira CreateRestClient(string url, string username = null, string password = null, JiraRestClientSettings settings = null)
        {
            // The settings argument is ignored here, unlike the real client, which applies it to
            // the REST client it builds.
            return new Jira(url, username, password);
        }
    }
}
