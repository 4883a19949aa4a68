// Stands in for a CloudStack management server, which cannot be had here: the users, login sessions and the zones,
// templates, offerings, networks, security groups, virtual machines and volumes of one cloud, held in memory.
// A list call returns the items whose fields equal the request's parameters of the same name (paged by page and
// pagesize), as CloudStack's list APIs filter; ids are UUIDs, as in CloudStack 4.x.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace CloudStack.SDK
{
    public class CloudStackServer
    {
        private static readonly Dictionary<string, CloudStackServer> servers = new Dictionary<string, CloudStackServer>();

        private readonly List<Tuple<string, string, string>> users = new List<Tuple<string, string, string>>();

        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        private readonly List<Item> items = new List<Item>();

        /// <summary>The server answering at this API URL.</summary>
        public static CloudStackServer At(Uri apiUrl)
        {
            lock (servers)
            {
                CloudStackServer server;
                if (!servers.TryGetValue(apiUrl.AbsoluteUri, out server))
                {
                    servers[apiUrl.AbsoluteUri] = server = new CloudStackServer();
                }
                return server;
            }
        }

        public string Version { get; set; } = "4.18.0.0";

        /// <summary>The server's security.singlesignon.key; single sign-on is refused while it is not set.</summary>
        public string SsoKey { get; set; }

        public void AddUser(string userName, string password, string domainName)
        {
            lock (this)
            {
                users.Add(Tuple.Create(userName, password, domainName));
            }
        }

        public T Add<T>(T item) where T : Item
        {
            lock (this)
            {
                item.Id = Guid.NewGuid().ToString();
                items.Add(item);
                return item;
            }
        }

        internal static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
            }
        }

        internal string Login(string userName, string password, string domainName)
        {
            lock (this)
            {
                // the password comes as typed or as its MD5 hash
                var user = FindUser(userName, domainName);
                if (user == null || (password != user.Item2 && password != Md5(user.Item2)))
                {
                    throw new Exception("Failed to authenticate user " + userName + " in domain " + domainName + "; please provide valid credentials");
                }
                return Open(userName);
            }
        }

        internal string LoginWithSso(string userName, string domainName, string timestamp, string signature)
        {
            lock (this)
            {
                string query = "domain=" + domainName + "&timestamp=" + timestamp + "&username=" + userName;
                if (FindUser(userName, domainName) == null || SsoKey == null || Client.Sign(query, SsoKey) != signature)
                {
                    throw new Exception("Single sign-on failed for user " + userName + " in domain " + domainName);
                }
                return Open(userName);
            }
        }

        internal void Logout(string sessionKey)
        {
            lock (this)
            {
                User(sessionKey);
                sessions.Remove(sessionKey);
            }
        }

        internal R List<T, R>(string sessionKey, APIRequest request) where T : Item where R : ListResponse<T>, new()
        {
            lock (this)
            {
                string user = User(sessionKey);
                if (!string.Equals(request.Command, "list" + typeof(T).Name + "s", StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("The given command '" + request.Command + "' does not exist or it is not available for user");
                }
                if (typeof(T) == typeof(Template))
                {
                    Require(request, "templatefilter");
                }
                var found = items.OfType<T>().Where(i => Matches(i, request.Parameters, user)).ToList();
                var response = new R { CloudStackVersion = Version, Count = found.Count, Items = found };
                int pageSize, page;
                if (int.TryParse(Parameter(request, "pagesize"), out pageSize))
                {
                    page = int.TryParse(Parameter(request, "page"), out page) ? page : 1;
                    response.Items = found.Skip((page - 1) * pageSize).Take(pageSize).ToList();
                }
                return response;
            }
        }

        /// <summary>
        /// Attaches at once and returns nothing, whereas on CloudStack attachVolume runs as an
        /// asynchronous job.
        /// </summary>
        internal void AttachVolume(string sessionKey, AttachVolumeRequest request)
        {
            lock (this)
            {
                User(sessionKey);
                Require(request, "id", "virtualmachineid");
                var volume = Find<Volume>(request.Parameters["id"]);
                var vm = Find<VirtualMachine>(request.VirtualMachineId);
                if (volume.VirtualMachineId != null)
                {
                    throw new Exception("Please specify a volume that is not attached to any VM.");
                }
                if (volume.ZoneId != vm.ZoneId)
                {
                    throw new Exception("Please specify a VM that is in the same zone as the volume.");
                }
                var attached = items.OfType<Volume>().Where(v => v.VirtualMachineId == vm.Id).Select(v => v.DeviceId).ToList();
                string deviceId = request.DeviceId;
                for (int next = 1; deviceId == null; next++)
                {
                    if (!attached.Contains(next.ToString(CultureInfo.InvariantCulture)))
                    {
                        deviceId = next.ToString(CultureInfo.InvariantCulture);
                    }
                }
                if (attached.Contains(deviceId))
                {
                    throw new Exception("deviceId " + deviceId + " is used by VM " + vm.Name);
                }
                volume.VirtualMachineId = vm.Id;
                volume.DeviceId = deviceId;
            }
        }

        private Tuple<string, string, string> FindUser(string userName, string domainName)
        {
            return users.FirstOrDefault(u => u.Item1 == userName && string.Equals(u.Item3, domainName, StringComparison.OrdinalIgnoreCase));
        }

        private string Open(string userName)
        {
            string sessionKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            sessions[sessionKey] = userName;
            return sessionKey;
        }

        private string User(string sessionKey)
        {
            string user;
            if (sessionKey == null || !sessions.TryGetValue(sessionKey, out user))
            {
                throw new Exception("unable to verify user credentials and/or request signature");
            }
            return user;
        }

        private static string Parameter(APIRequest request, string key)
        {
            string value;
            return request.Parameters.TryGetValue(key, out value) ? value : null;
        }

        private static void Require(APIRequest request, params string[] keys)
        {
            foreach (string key in keys.Where(k => Parameter(request, k) == null))
            {
                throw new Exception("Unable to execute API command " + request.Command.ToLowerInvariant() + " due to missing parameter " + key);
            }
        }

        private T Find<T>(string id) where T : Item
        {
            var item = items.OfType<T>().FirstOrDefault(i => i.Id == id);
            if (item == null)
            {
                throw new Exception("Unable to find " + typeof(T).Name + " with id " + id);
            }
            return item;
        }

        private bool Matches(Item item, IDictionary<string, string> parameters, string user)
        {
            foreach (var parameter in parameters)
            {
                switch (parameter.Key)
                {
                    case "page":
                    case "pagesize":
                    case "showcapacities":
                        continue;
                    case "available":
                        // without available=true only the zones that run a virtual machine are listed
                        if (parameter.Value != "true" && !items.OfType<VirtualMachine>().Any(vm => vm.ZoneId == item.Id))
                        {
                            return false;
                        }
                        continue;
                    case "templatefilter":
                        if (!TemplateFilter((Template)item, parameter.Value, user))
                        {
                            return false;
                        }
                        continue;
                }
                var property = item.GetType().GetProperty(parameter.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && !string.Equals(Convert.ToString(property.GetValue(item), CultureInfo.InvariantCulture), parameter.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TemplateFilter(Template template, string filter, string user)
        {
            switch (filter.ToLowerInvariant())
            {
                case "featured":
                    return template.IsFeatured;
                case "self":
                case "selfexecutable":
                    return template.Account == user;
                case "community":
                    return template.IsPublic && !template.IsFeatured;
                case "all":
                case "executable":
                    return template.IsFeatured || template.IsPublic || template.Account == user;
                default:
                    throw new Exception("templatefilter must be one of featured, self, selfexecutable, community, executable, all");
            }
        }
    }
}
