using System;
using System.Activities;
using System.Collections.Generic;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Creates a storage container and reports whether it was newly created or already present.
    /// </summary>
    public class CloudFilesCreateContainer : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudFilesProvider> CloudFilesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ContainerName { get; set; }

        public InArgument<string> CommaSeparatedHeaderKeyValues { get; set; }

        public InArgument<CloudIdentity> InCloudIdentity { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<bool> UseInternalURL { get; set; }

        public OutArgument<bool> IsCreated { get; set; }

        public OutArgument<bool> IsAlreadyExisted { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudFilesProvider = CloudFilesProvider.Get(context);
            if (cloudFilesProvider == null)
            {
                // A missing provider throws before anything is sent.
                throw new Exception("Cloud Files provider cannot be null");
            }

            // Headers stay null when the input is empty, so no header dictionary is passed on.
            Dictionary<string, string> cHeaders = null;
            if (!string.IsNullOrEmpty(CommaSeparatedHeaderKeyValues.Get(context)))
            {
                cHeaders = Common.HelperFunctions.GetDictionary(CommaSeparatedHeaderKeyValues.Get(context), ",", "=");
            }

            var containerStatus = cloudFilesProvider.CreateContainer(ContainerName.Get(context), cHeaders,
                Region.Get(context), UseInternalURL.Get(context), InCloudIdentity.Get(context));
            // Only one of the two flags is set; the other keeps its default of false.
            if (containerStatus == ObjectStore.ContainerCreated)
            {
                IsCreated.Set(context, true);
            }
            else
            {
                IsAlreadyExisted.Set(context, true);
            }
        }

        void NotifyProgress(DatabaseInstance obj)
        {
            // No need to implement this method
        }

        public override void PreExecute(NativeActivityContext context)
        {
            // No need to implement this method
        }

        public override void PostExecute(NativeActivityContext context)
        {
            // No need to implement this method
        }
    }
}
