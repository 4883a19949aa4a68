using System;
using System.Activities;
using Tasks.Automation.Common;
using System.Activities.Validation;
using net.openstack.Core.Exceptions.Response;

using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;


using System.Collections.Generic;
using System.Linq;

using net.openstack.Core.Domain.Mapping;
using net.openstack.Core.Providers;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Deletes many objects in one call, each given as a key=value entry in a comma-separated
    /// string.
    /// </summary>
    public class CloudFilesBulkDelete : VIPNativeActivity
    {
        #region OPTIONAL INPUT/OUTPUT PARAMETERS
        [RequiredArgument]
        public InArgument<CloudFilesProvider> CloudFilesProvider { get; set; }
        [RequiredArgument]
        public InArgument<string> CommaSeparatedItemKeyValues { get; set; }
        public InArgument<string> CommaSeparatedHeaderKeyValues { get; set; }
        public InArgument<CloudIdentity> InCloudIdentity { get; set; }
        public InArgument<string> Region { get; set; }
        public InArgument<bool> UseInternalURL { get; set; }

        #endregion OPTIONAL INPUT/OUTPUT PARAMETERS

        #region Overridden NativeActivity implementation
        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudFilesProvider cfProvider = CloudFilesProvider.Get(context);
            if (cfProvider == null)
            {
                // A missing provider throws before any input is parsed.
                throw new Exception("Cloud Files provider cannot be null");
            }
            string itemKeyValues = CommaSeparatedItemKeyValues.Get(context);
            string headerKeyValues = CommaSeparatedHeaderKeyValues.Get(context);

            // "photos=a.jpg,photos=b.jpg" becomes the pairs (photos, a.jpg) and (photos, b.jpg);
            // text after a second '=' is dropped.
            var itemValues = HelperFunctions.GetList(itemKeyValues, ",", true).Select(x => x.Split('=')).Select(x => new KeyValuePair<string, string>(x[0], x[1]));
            // An entry with no '=' throws IndexOutOfRangeException, and only once BulkDelete
            // enumerates this deferred sequence.
            Dictionary<string, string> headerValues = null;

            // Headers stay null when none are given, so no header dictionary is passed on.
            if (!string.IsNullOrEmpty(headerKeyValues))
            {
                headerValues = HelperFunctions.GetDictionary(headerKeyValues, ",", "=");
            }

            cfProvider.BulkDelete(itemValues, headerValues, Region.Get(context), UseInternalURL.Get(context), InCloudIdentity.Get(context));
        }

        /// <summary>
        /// Notify progress during the longer informational operations.
        /// </summary>
        /// <param name="obj">Database instance object</param>
        private void NotifyProgress(net.openstack.Providers.Rackspace.Objects.Databases.DatabaseInstance obj)
        {

            return;
        }
        #endregion

        #region IVIPActivity implementation

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
        #endregion
    }
}
