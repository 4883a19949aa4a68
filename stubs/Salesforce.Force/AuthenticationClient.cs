// Stand-in for Salesforce.Common (Force.com Toolkit for .NET 1.0): the OAuth username-password sign-in and the models
// the toolkit returns. The sign-in service and the org behind it live in memory (Org.cs).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Salesforce.Common
{
    public class ForceException : Exception
    {
        public ForceException(string errorCode, string message)
            : base(errorCode + ": " + message)
        {
        }
    }

    public class AuthenticationClient
    {
        public string InstanceUrl { get; set; }
        public string AccessToken { get; set; }
        public string ApiVersion { get; set; } = "v36.0";

        /// <summary>The password grant at the token endpoint: the org there issues an access token.</summary>
        public Task UsernamePasswordAsync(string clientId, string clientSecret, string username, string password, string tokenRequestEndpointUrl)
        {
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                throw new ForceException("invalid_grant", "authentication failure");
            }
            InstanceUrl = new Uri(tokenRequestEndpointUrl).GetLeftPart(UriPartial.Authority);
            AccessToken = Org.For(InstanceUrl).IssueToken();
            return Task.FromResult(0);
        }
    }
}

namespace Salesforce.Common.Models
{
    public class QueryResult<T>
    {
        public List<T> Records { get; set; }
        public string NextRecordsUrl { get; set; }
    }

    public class SuccessResponse
    {
        public string Id;
        public bool Success;
        public object Errors;
    }
}
