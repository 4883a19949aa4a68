// Stands in for CloudStack.SDK.Client of the CloudStack .NET SDK. The SDK sends each call to the management server
// at the API URL; here that server is the in-memory CloudStackServer kept for that URL.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace CloudStack.SDK
{
    public class Client
    {
        private readonly CloudStackServer server;

        private string sessionKey;

        // The key pair signs calls made without a login session; every call here goes with the session of Login.
        public Client(Uri apiUrl, string apiKey, string secretKey)
        {
            server = CloudStackServer.At(apiUrl);
        }

        public void Login(string userName, string password, string domainName, bool hashPassword)
        {
            if (hashPassword)
            {
                password = CloudStackServer.Md5(password);
            }
            sessionKey = server.Login(userName, password, domainName);
        }

        public void LoginWithSso(string userName, string ssoKey, string domainName)
        {
            // signed as CloudStack's single sign-on expects: HMAC-SHA1 of the sorted, lower-cased query string
            string timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
            string query = "domain=" + domainName + "&timestamp=" + timestamp + "&username=" + userName;
            sessionKey = server.LoginWithSso(userName, domainName, timestamp, Sign(query, ssoKey ?? ""));
        }

        internal static string Sign(string query, string key)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(query.ToLowerInvariant())));
            }
        }

        public void Logout()
        {
            server.Logout(sessionKey);
            sessionKey = null;
        }

        public ListZonesResponse ListZones(ListZonesRequest request)
        {
            return server.List<Zone, ListZonesResponse>(sessionKey, request);
        }

        public ListTemplatesResponse ListTemplates(ListTemplatesRequest request)
        {
            return server.List<Template, ListTemplatesResponse>(sessionKey, request);
        }

        public ListServiceOfferingsResponse ListServiceOfferings(ListServiceOfferingsRequest request)
        {
            return server.List<ServiceOffering, ListServiceOfferingsResponse>(sessionKey, request);
        }

        public ListNetworkOfferingsResponse ListNetworkOfferings(ListNetworkOfferingsRequest request)
        {
            return server.List<NetworkOffering, ListNetworkOfferingsResponse>(sessionKey, request);
        }

        public ListNetworksResponse ListNetworks(ListNetworksRequest request)
        {
            return server.List<Network, ListNetworksResponse>(sessionKey, request);
        }

        public ListSecurityGroupsResponse ListSecurityGroups(ListSecurityGroupsRequest request)
        {
            return server.List<SecurityGroup, ListSecurityGroupsResponse>(sessionKey, request);
        }

        public ListVirtualMachinesResponse ListVirtualMachines(ListVirtualMachinesRequest request)
        {
            return server.List<VirtualMachine, ListVirtualMachinesResponse>(sessionKey, request);
        }

        public ListVolumesResponse ListVolumes(APIRequest request)
        {
            return server.List<Volume, ListVolumesResponse>(sessionKey, request);
        }

        public void AttachVolume(AttachVolumeRequest request)
        {
            server.AttachVolume(sessionKey, request);
        }
    }
}
