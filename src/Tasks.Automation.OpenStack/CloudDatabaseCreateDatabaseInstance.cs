using System;
using System.Activities;
using Tasks.Automation.Common;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects;
using System.Threading;
using net.openstack.Providers.Rackspace.Objects.Databases;
using net.openstack.Core;
using System.Collections.Generic;
using net.openstack.Core.Collections;
using System.Threading.Tasks;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that creates a cloud database instance, optionally restored from a backup,
    /// and returns the new instance or a fault flag.
    /// </summary>
    public class CloudDatabaseCreateDatabaseInstance : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> FlavorUriReference { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceName { get; set; }
        public InArgument<string> BackupIdentifier { get; set; }
        /// <summary>
        /// Optional. An unset value reads as 0 and goes into the volume configuration unchanged.
        /// </summary>
        public InArgument<int> SizeInGB { get; set; }
        /// <summary>
        /// Null counts as false, so by default the activity returns once the request is submitted,
        /// not when the instance is ready.
        /// </summary>
        public InArgument<bool?> WaitForCompletion { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }
        public OutArgument<DatabaseInstance> OutDatabaseInstance { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {           
            CloudDatabasesProvider provider = CloudDatabasesProvider.Get(context);
            if (provider == null)
            {
                throw new Exception("Cloud Database provider cannot be null");
            }

            // A default token can never be cancelled, so the wait below ends only when the
            // provider finishes or faults.
            CancellationToken cancellationToken = new CancellationToken();
            DatabaseInstanceConfiguration databaseInstanceConfiguration = null;
            FlavorRef flavorRef = new FlavorRef(FlavorUriReference.Get(context));
            DatabaseVolumeConfiguration volumeConfiguration = new DatabaseVolumeConfiguration(SizeInGB.Get(context));
            RestorePoint restorePoint = null;

            // A null or empty identifier creates a fresh instance. Any other value restores the
            // instance from that backup.
            if (!String.IsNullOrEmpty(BackupIdentifier.Get(context)))
            {
                restorePoint = new RestorePoint(new BackupId(BackupIdentifier.Get(context)));
            }            
            
            if (restorePoint == null)
            {
                databaseInstanceConfiguration = new DatabaseInstanceConfiguration(flavorRef, volumeConfiguration, DatabaseInstanceName.Get(context));
            }
            else
            {
                databaseInstanceConfiguration = new DatabaseInstanceConfiguration(flavorRef, volumeConfiguration, DatabaseInstanceName.Get(context), restorePoint);
            }

            AsyncCompletionOption asyncCompletionOption = AsyncCompletionOption.RequestSubmitted;
            if (WaitForCompletion.Get(context).GetValueOrDefault())
            {
                asyncCompletionOption = AsyncCompletionOption.RequestCompleted;
            }
            Task<DatabaseInstance> task = provider.CreateDatabaseInstanceAsync(databaseInstanceConfiguration, 
                                                                               asyncCompletionOption,
                                                                               cancellationToken,
                                                                               null);

            Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown
            IsRequestFaulted.Set(context, task.IsFaulted);
            // Result is read only when the task has not faulted, because reading it on a faulted
            // task rethrows the error.
            OutDatabaseInstance.Set(context, task.IsFaulted ? null : task.Result);            
        }

        private void NotifyProgress(DatabaseInstance obj)
        {
            return;
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
