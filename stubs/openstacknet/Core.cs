// Stands in for openstack.net's net.openstack.Core namespaces (enums, collections, provider interface, exceptions).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace net.openstack.Core
{
    /// <summary>Whether an asynchronous call returns once the request is accepted or once the operation is done.</summary>
    public enum AsyncCompletionOption
    {
        RequestSubmitted,
        RequestCompleted
    }

    /// <summary>Base of the library's open enumerations: one instance per name, names compared without case.</summary>
    public abstract class ExtensibleEnum<T> where T : ExtensibleEnum<T>
    {
        private static readonly ConcurrentDictionary<string, T> Values = new ConcurrentDictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        protected ExtensibleEnum(string name)
        {
            Name = name;
        }

        public string Name { get; }

        protected static T FromName(string name, Func<string, T> create)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name cannot be empty", nameof(name));
            return Values.GetOrAdd(name, create);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace net.openstack.Core.Collections
{
    /// <summary>One page of a paginated listing.</summary>
    public abstract class ReadOnlyCollectionPage<T> : ReadOnlyCollection<T>
    {
        protected ReadOnlyCollectionPage(IList<T> list) : base(list)
        {
        }

        public abstract bool CanHaveNextPage { get; }
    }

    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }
}

namespace net.openstack.Core.Providers
{
    /// <summary>Signs identities in to the cloud.</summary>
    public interface IIdentityProvider
    {
    }
}

namespace net.openstack.Core.Domain.Mapping
{
    /// <summary>Maps objects of one type to another.</summary>
    public interface IObjectMapper<TFrom, TTo>
    {
    }
}

namespace net.openstack.Core.Exceptions
{
    /// <summary>A server entered one of the error states given to a wait.</summary>
    public class ServerEnteredErrorStateException : Exception
    {
        public ServerEnteredErrorStateException(net.openstack.Core.Domain.ServerState status)
            : base("The server entered an error state: " + status)
        {
        }
    }

    /// <summary>An image entered one of the error states given to a wait.</summary>
    public class ImageEnteredErrorStateException : Exception
    {
        public ImageEnteredErrorStateException(net.openstack.Core.Domain.ImageState status)
            : base("The image entered an error state: " + status)
        {
        }
    }

    /// <summary>A container still holds objects and deleting them was not asked for.</summary>
    public class ContainerNotEmptyException : Exception
    {
        public ContainerNotEmptyException(string message) : base(message)
        {
        }
    }
}

namespace net.openstack.Core.Exceptions.Response
{
    /// <summary>The service refused a request.</summary>
    public class ResponseException : Exception
    {
        public ResponseException(string message) : base(message)
        {
        }
    }

    /// <summary>HTTP 404.</summary>
    public class ItemNotFoundException : ResponseException
    {
        public ItemNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>HTTP 401.</summary>
    public class UserNotAuthorizedException : ResponseException
    {
        public UserNotAuthorizedException(string message) : base(message)
        {
        }
    }

    /// <summary>HTTP 409: the item is in a state that does not allow the request.</summary>
    public class ServiceConflictException : ResponseException
    {
        public ServiceConflictException(string message) : base(message)
        {
        }
    }

    /// <summary>HTTP 400.</summary>
    public class BadServiceRequestException : ResponseException
    {
        public BadServiceRequestException(string message) : base(message)
        {
        }
    }
}
