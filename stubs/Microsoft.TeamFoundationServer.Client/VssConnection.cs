// Stand-in for Microsoft.VisualStudio.Services.Common / .WebApi / .Client (Azure DevOps client libraries): the connection
// to a collection, its credentials and its cached http clients. The collection itself lives in memory (Collection.cs).
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Services.Common
{
    public class VssCredentials
    {
    }

    /// <summary>Basic authentication; with a personal access token as password.</summary>
    public class VssBasicCredential : VssCredentials
    {
        /// <summary>
        /// Both arguments are dropped here; the library sends them as Basic authentication on each
        /// request.
        /// </summary>
        public VssBasicCredential(string userName, string password)
        {
        }
    }
}

namespace Microsoft.VisualStudio.Services.Client
{
    /// <summary>Interactive (Windows / browser) credentials of the real library; no sign-in here.</summary>
    public class VssClientCredentials : Common.VssCredentials
    {
    }
}

namespace Microsoft.VisualStudio.Services.WebApi
{
    public class IdentityRef
    {
    }

    public abstract class VssHttpClientBase : IDisposable
    {
        private Collection collection;
        private bool disposed;

        internal Collection Collection
        {
            get { return disposed ? throw new ObjectDisposedException(GetType().FullName) : collection; }
            set { collection = value; }
        }

        /// <summary>Closes the client for good; its connection still caches it and hands it out again (as in the real library).</summary>
        public void Dispose()
        {
            disposed = true;
        }
    }

    public class VssConnection
    {
        private readonly Dictionary<Type, VssHttpClientBase> clients = new Dictionary<Type, VssHttpClientBase>();
        private readonly Collection collection;

        /// <summary>
        /// Credentials are never checked here.
        /// </summary>
        public VssConnection(Uri baseUrl, Common.VssCredentials credentials)
        {
            collection = Collection.For(baseUrl);
        }

        public T GetClient<T>() where T : VssHttpClientBase, new()
        {
            lock (clients)
            {
                if (!clients.TryGetValue(typeof(T), out VssHttpClientBase client))
                {
                    clients[typeof(T)] = client = new T { Collection = collection };
                }
                return (T)client;
            }
        }

        /// <summary>Signs out: the cached clients are dropped.</summary>
        public void Disconnect()
        {
            lock (clients)
            {
                clients.Clear();
            }
        }
    }
}
