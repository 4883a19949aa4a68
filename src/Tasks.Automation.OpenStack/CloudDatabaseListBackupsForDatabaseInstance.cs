using System;
using System.Activities;
using System.Collections.ObjectModel;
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
    /// Workflow activity that lists the backups of one database instance as a mutable List.
    /// </summary>
    public class CloudDatabaseListBackupsForDatabaseInstance : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }
        
        public OutArgument<List<Backup>> Backups { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }
        public OutArgument<bool> IsRequestCompleted { get; set; }        

        public override void ExecuteActivity(NativeActivityContext context)
        {           
            CloudDatabasesProvider provider = CloudDatabasesProvider.Get(context);
            if (provider == null)
            {
                throw new Exception("Cloud Database provider cannot be null");
            }

            // A default token can never be cancelled, so the wait ends only when the provider
            // finishes or faults.
            CancellationToken cancellationToken = new CancellationToken();
            
            Task<ReadOnlyCollection<Backup>> task = provider.ListBackupsForInstanceAsync(new DatabaseInstanceId(DatabaseInstanceId.Get(context)), cancellationToken);
            Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown           
            List<Backup> returnBackups = new List<Backup>();

            // A fault yields an empty list rather than null, so callers can iterate Backups
            // without a null check.
            foreach (Backup backup in task.IsFaulted ? System.Linq.Enumerable.Empty<Backup>() : task.Result)
            {
                returnBackups.Add(backup);
            }
            
            IsRequestFaulted.Set(context, task.IsFaulted);
            // This is true once the wait returns, even for a faulted request, so check
            // IsRequestFaulted for success.
            IsRequestCompleted.Set(context, task.IsCompleted);
            Backups.Set(context, returnBackups);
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
