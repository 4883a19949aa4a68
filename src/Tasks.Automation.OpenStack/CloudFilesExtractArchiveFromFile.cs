using System;
using System.Activities;
using System.Collections.Generic;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects;
using net.openstack.Providers.Rackspace.Objects.Databases;
using net.openstack.Providers.Rackspace.Objects.Response;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Uploads a local archive file for extraction under UploadPath. The provider's result is
    /// passed back through Response.
    /// </summary>
    public class CloudFilesExtractArchiveFromFile : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudFilesProvider> CloudFilesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [RequiredArgument]
        public InArgument<string> UploadPath { get; set; }

        [RequiredArgument]
        public InArgument<string> InArchiveFormat { get; set; }

        public InArgument<string> ContentType { get; set; }

        public InArgument<string> CommaSeparatedHeaderKeyValues { get; set; }

        public InArgument<CloudIdentity> InCloudIdentity { get; set; }

        public InArgument<bool> UseInternalURL { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<int> ChunkSize { get; set; }

        public OutArgument<ExtractArchiveResponse> Response { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudFilesProvider = CloudFilesProvider.Get(context);
            // A missing provider fails here with a clear message, before the format is read.
            if (cloudFilesProvider == null)
            {
                throw new Exception("Cloud Files provider cannot be null");
            }

            ArchiveFormat archive = null;
            // InArchiveFormat is required, and a null value throws here. The three known names
            // match in any case, so "TarGz" maps to ArchiveFormat.TarGz.
            switch (InArchiveFormat.Get(context).ToLower())
            {
                case "tar":
                    archive = ArchiveFormat.Tar;
                    break;
                case "tarbz2":
                    archive = ArchiveFormat.TarBz2;
                    break;
                case "targz":
                    archive = ArchiveFormat.TarGz;
                    break;
                default:
                    // Any other name goes to FromName with its original casing.
                    archive = ArchiveFormat.FromName(InArchiveFormat.Get(context));
                    break;
            }

            Dictionary<string, string> cHeaders = null;
            if (!string.IsNullOrEmpty(CommaSeparatedHeaderKeyValues.Get(context)))
            {
                cHeaders = Common.HelperFunctions.GetDictionary(CommaSeparatedHeaderKeyValues.Get(context), ",", "=");
            }

            // A zero or negative ChunkSize becomes 4096. An unbound ChunkSize reads as 0, so it
            // also gets 4096.
            if (ChunkSize.Get(context) <= 0)
            {
                ChunkSize.Set(context,4096);
            }

            // ChunkSize is read again here so that the replaced value is the one used.
            var res = cloudFilesProvider.ExtractArchiveFromFile(FilePath.Get(context), UploadPath.Get(context), archive,
               ContentType.Get(context), ChunkSize.Get(context),
                    cHeaders, Region.Get(context), null, UseInternalURL.Get(context), InCloudIdentity.Get(context));

            Response.Set(context, res);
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
