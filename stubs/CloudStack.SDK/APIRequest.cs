// Stands in for the requests of the CloudStack .NET SDK: a command and its parameters, as the API sends them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CloudStack.SDK
{
    public class APIRequest
    {
        public APIRequest(string command, bool supportsImpersonation)
        {
            Command = command;
            SupportsImpersonation = supportsImpersonation;
            Parameters = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public string Command { get; private set; }

        public bool SupportsImpersonation { get; private set; }

        public IDictionary<string, string> Parameters { get; private set; }

        public void SetParameterValue(string key, int value)
        {
            SetParameterValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetParameterValue(string key, string value)
        {
            if (value == null)
            {
                Parameters.Remove(key);
            }
            else
            {
                Parameters[key.ToLowerInvariant()] = value;
            }
        }

        protected string GetParameterValue(string key)
        {
            string value;
            return Parameters.TryGetValue(key, out value) ? value : null;
        }

        public string ToXML()
        {
            return new XElement(Command, Parameters.Select(p => new XElement(p.Key, p.Value))).ToString();
        }
    }

    public class ListZonesRequest : APIRequest
    {
        public ListZonesRequest() : base("listZones", false) { }

        public bool Available
        {
            get { return GetParameterValue("available") == "true"; }
            set { SetParameterValue("available", value ? "true" : "false"); }
        }

        public bool ShowCapacities
        {
            get { return GetParameterValue("showcapacities") == "true"; }
            set { SetParameterValue("showcapacities", value ? "true" : "false"); }
        }
    }

    public class ListTemplatesRequest : APIRequest
    {
        public ListTemplatesRequest() : base("listTemplates", true) { }

        public string ZoneId
        {
            get { return GetParameterValue("zoneid"); }
            set { SetParameterValue("zoneid", value); }
        }

        public string TemplateFilter
        {
            get { return GetParameterValue("templatefilter"); }
            set { SetParameterValue("templatefilter", value); }
        }
    }

    public class ListServiceOfferingsRequest : APIRequest
    {
        public ListServiceOfferingsRequest() : base("listServiceOfferings", false) { }
    }

    public class ListNetworkOfferingsRequest : APIRequest
    {
        public ListNetworkOfferingsRequest() : base("listNetworkOfferings", false) { }

        public string ZoneId
        {
            get { return GetParameterValue("zoneid"); }
            set { SetParameterValue("zoneid", value); }
        }
    }

    public class ListNetworksRequest : APIRequest
    {
        public ListNetworksRequest() : base("listNetworks", true) { }

        public string ZoneId
        {
            get { return GetParameterValue("zoneid"); }
            set { SetParameterValue("zoneid", value); }
        }
    }

    public class ListSecurityGroupsRequest : APIRequest
    {
        public ListSecurityGroupsRequest() : base("listSecurityGroups", true) { }
    }

    public class ListVirtualMachinesRequest : APIRequest
    {
        public ListVirtualMachinesRequest() : base("listVirtualMachines", true) { }

        public string Id
        {
            get { return GetParameterValue("id"); }
            set { SetParameterValue("id", value); }
        }

        public string ZoneId
        {
            get { return GetParameterValue("zoneid"); }
            set { SetParameterValue("zoneid", value); }
        }
    }

    public class AttachVolumeRequest : APIRequest
    {
        public AttachVolumeRequest() : base("attachVolume", false) { }

        public string VirtualMachineId
        {
            get { return GetParameterValue("virtualmachineid"); }
            set { SetParameterValue("virtualmachineid", value); }
        }

        public string DeviceId
        {
            get { return GetParameterValue("deviceid"); }
            set { SetParameterValue("deviceid", value); }
        }
    }
}
