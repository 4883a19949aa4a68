// Stands in for the Rackspace cloud behind openstack.net: accounts and one in-memory state per service, account and region.
using System;
using System.Collections.Generic;
using System.Linq;
using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions.Response;

namespace net.openstack.Providers.Rackspace
{
    internal static class Cloud
    {
        internal const string DefaultRegion = "DFW";

        private static readonly Dictionary<string, string[]> Accounts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, object> States = new Dictionary<string, object>();

        /// <summary>
        /// Signs the identity in: a user name with a password or an API key. The first password and the first API key
        /// a user signs in with become that account's credentials; later sign-ins must give the same ones.
        /// </summary>
        internal static string SignIn(CloudIdentity identity)
        {
            if (identity == null || string.IsNullOrEmpty(identity.Username)
                || (string.IsNullOrEmpty(identity.Password) && string.IsNullOrEmpty(identity.APIKey)))
            {
                throw new UserNotAuthorizedException("A user name with a password or an API key is required.");
            }

            lock (Accounts)
            {
                string[] credentials;
                if (!Accounts.TryGetValue(identity.Username, out credentials))
                    Accounts.Add(identity.Username, credentials = new string[2]);
                if (!Matches(ref credentials[0], identity.Password) || !Matches(ref credentials[1], identity.APIKey))
                    throw new UserNotAuthorizedException("Unable to authenticate user with credentials provided.");
            }
            return identity.Username.ToLowerInvariant();
        }

        private static bool Matches(ref string known, string given)
        {
            if (string.IsNullOrEmpty(given))
                return true;
            if (known == null)
                known = given;
            return known == given;
        }

        /// <summary>The state of one service for the identity's account in the region, made on first use from "account/REGION".</summary>
        internal static T State<T>(CloudIdentity identity, string region, Func<string, T> create) where T : class
        {
            var key = SignIn(identity) + "/" + (string.IsNullOrEmpty(region) ? DefaultRegion : region.ToUpperInvariant());
            var service = typeof(T).FullName + ":" + key;
            lock (States)
            {
                object state;
                if (!States.TryGetValue(service, out state))
                    States.Add(service, state = create(key));
                return (T)state;
            }
        }

        /// <summary>The items after the one with the marker id, at most limit of them.</summary>
        internal static List<T> Page<T>(IEnumerable<T> items, Func<T, string> id, string marker, int? limit)
        {
            var list = items.ToList();
            if (!string.IsNullOrEmpty(marker))
            {
                var index = list.FindIndex(item => id(item) == marker);
                if (index < 0)
                    throw new BadServiceRequestException("marker [" + marker + "] not found");
                list = list.Skip(index + 1).ToList();
            }
            return limit.HasValue ? list.Take(limit.Value).ToList() : list;
        }

        internal static ItemNotFoundException NotFound(string what, string id)
        {
            return new ItemNotFoundException(what + " " + id + " could not be found.");
        }

        internal static string NewPassword()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }
    }

    /// <summary>Signs identities in to the cloud.</summary>
    public class CloudIdentityProvider : net.openstack.Core.Providers.IIdentityProvider
    {
        private readonly CloudIdentity _defaultIdentity;

        public CloudIdentityProvider(CloudIdentity defaultIdentity)
        {
            _defaultIdentity = defaultIdentity;
        }

        public UserAccess Authenticate(CloudIdentity identity)
        {
            Cloud.SignIn(identity ?? _defaultIdentity);
            return new UserAccess(Guid.NewGuid().ToString("N"));
        }
    }
}
