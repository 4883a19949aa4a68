using System;
using System.Collections.Generic;

namespace Tasks.Automation.Common
{
    public class RegisteredDomain
    {
        public String id { get; set; }
        public String lic_key_id { get; set; }
        public String lic_key { get; set; }
        public String registered_domain { get; set; }
        public String item_reference { get; set; }
    }

    /// <summary>
    /// Only result and message are carried here, which StoredLicenseObject repeats.
    /// </summary>
    public class LicenseServerResponse
    {
        public String result { get; set; }
        public String message { get; set; }
    }

    /// <summary>
    /// Counts and dates are kept as strings, so callers must parse max_allowed_domains and the date
    /// fields themselves.
    /// </summary>
    public class StoredLicenseObject
    {
        public String result { get; set; }
        public String message { get; set; }
        public String status { get; set; }
        public String max_allowed_domains { get; set; }
        public String email { get; set; }
        public List<RegisteredDomain> registered_domains { get; set; }
        public String date_created { get; set; }
        public String date_renewed { get; set; }
        public String date_expiry { get; set; }
    }
}
