// Stands in for the responses and items of the CloudStack .NET SDK: the list responses and the fields of the items
// that the list requests filter on.
using System.Collections.Generic;

namespace CloudStack.SDK
{
    public class Item
    {
        public string Id { get; internal set; }

        public string Name { get; set; }
    }

    public class Zone : Item { }

    public class Template : Item
    {
        public string ZoneId { get; set; }

        public bool IsFeatured { get; set; }

        public bool IsPublic { get; set; }

        public string Account { get; set; }
    }

    public class ServiceOffering : Item
    {
        public int CpuNumber { get; set; }

        public int Memory { get; set; }
    }

    public class NetworkOffering : Item
    {
        public string ZoneId { get; set; }
    }

    public class Network : Item
    {
        public string ZoneId { get; set; }
    }

    public class SecurityGroup : Item { }

    public class VirtualMachine : Item
    {
        public string ZoneId { get; set; }
    }

    public class Volume : Item
    {
        public string ZoneId { get; set; }

        public string VirtualMachineId { get; internal set; }

        public string DeviceId { get; internal set; }
    }

    public class ListResponse<T>
    {
        public string CloudStackVersion { get; internal set; }

        public int Count { get; internal set; }

        internal List<T> Items { get; set; }
    }

    public class ListZonesResponse : ListResponse<Zone>
    {
        public IEnumerable<Zone> Zone { get { return Items; } }
    }

    public class ListTemplatesResponse : ListResponse<Template>
    {
        public IEnumerable<Template> Template { get { return Items; } }
    }

    public class ListServiceOfferingsResponse : ListResponse<ServiceOffering>
    {
        public IEnumerable<ServiceOffering> ServiceOffering { get { return Items; } }
    }

    public class ListNetworkOfferingsResponse : ListResponse<NetworkOffering>
    {
        public IEnumerable<NetworkOffering> NetworkOffering { get { return Items; } }
    }

    public class ListNetworksResponse : ListResponse<Network>
    {
        public IEnumerable<Network> Network { get { return Items; } }
    }

    public class ListSecurityGroupsResponse : ListResponse<SecurityGroup>
    {
        public IEnumerable<SecurityGroup> SecurityGroup { get { return Items; } }
    }

    public class ListVirtualMachinesResponse : ListResponse<VirtualMachine>
    {
        public IEnumerable<VirtualMachine> VirtualMachine { get { return Items; } }
    }

    public class ListVolumesResponse : ListResponse<Volume>
    {
        public IEnumerable<Volume> Volume { get { return Items; } }
    }
}
