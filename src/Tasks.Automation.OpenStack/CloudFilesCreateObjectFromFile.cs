using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Uploads a local file as an object in a container, passing ChunkSize and any extra headers to
    /// the provider.
    /// </summary>
    public class CloudFilesCreateObjectFromFile : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudFilesProvider> CloudFilesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> Container { get; set; }

        [RequiredArgument]
        public InArgument<string> ObjectPrefix { get; set; }

        [RequiredArgument]
        public InArgument<string> ObjectName { get; set; }

        [RequiredArgument]
        public InArgument<string> ContentType { get; set; }

        [RequiredArgument]
        public InArgument<int> ChunkSize { get; set; }

        [RequiredArgument]
        public InArgument<long> MaxFileSizeInBytes { get; set; }

        [RequiredArgument]
        public InArgument<int> MaxFileCount { get; set; }

        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        public InArgument<string> CommaSeparatedHeaderKeyValues { get; set; }

        public InArgument<CloudIdentity> InCloudIdentity { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<bool> UseInternalURL { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudFilesProvider = CloudFilesProvider.Get(context);
            // A missing provider fails here with a clear message, before the file is checked.
            if (cloudFilesProvider == null)
            {
                throw new Exception("Cloud Files provider cannot be null");
            }

            // This stays null when no header string is given. Otherwise pairs are split on "," and
            // keys from values on "=", as in "a=1,b=2".
            Dictionary<string, string> cHeaders = null;
            if (!string.IsNullOrEmpty(CommaSeparatedHeaderKeyValues.Get(context)))
            {
                cHeaders = Common.HelperFunctions.GetDictionary(CommaSeparatedHeaderKeyValues.Get(context), ",", "=");
            }

            // File.Exists also returns false for a null or empty path and for one the process
            // cannot access, so those cases reach the error below too.
            if (File.Exists(FilePath.Get(context)))
            { 
                // FilePath is read again here, so the file can still vanish between the check and
                // the upload.
                cloudFilesProvider.CreateObjectFromFile(Container.Get(context),
                    FilePath.Get(context), ObjectName.Get(context),
                    ContentType.Get(context), ChunkSize.Get(context), cHeaders,
                    Region.Get(context), null,
                    UseInternalURL.Get(context), InCloudIdentity.Get(context));
            }
            else
            {
                throw new Exception(
                    string.Format("File at given path '{0} doesn't exist'",FilePath.Get(context)));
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
