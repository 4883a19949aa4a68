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
    /// Workflow activity that lists one page of database instances and returns the marker for
    /// fetching the following page.
    /// </summary>
    public class CloudDatabaseListDatabaseInstances : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        public InArgument<string> MarkerDatabaseInstanceId { get; set; }
        /// <summary>
        /// Passed to the provider as is, including null.
        /// </summary>
        public InArgument<int?> Limit { get; set; }

        public OutArgument<List<DatabaseInstance>> DatabaseInstances { get; set; }
        public OutArgument<bool> CanHaveNextPage { get; set; }
        public OutArgument<string> MarkerDatabaseInstanceIdForNextPage { get; set; }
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
            DatabaseInstanceId markerDbInstanceId = null;
                
            // A null or empty marker is sent as null, which requests the page from the start.
            if (!String.IsNullOrEmpty(MarkerDatabaseInstanceId.Get(context)))
            {
                markerDbInstanceId = new DatabaseInstanceId(MarkerDatabaseInstanceId.Get(context));
            }

            Task<ReadOnlyCollectionPage<DatabaseInstance>> task = provider.ListDatabaseInstancesAsync(markerDbInstanceId, 
                                                                                                       Limit.Get(context), 
                                                                                                       cancellationToken);            
           
            Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown
            List<DatabaseInstance> dbInstances = new List<DatabaseInstance>();
            DatabaseInstance lastDatabase = null;

            // A fault yields an empty list rather than null.
            foreach (DatabaseInstance dbInstance in task.IsFaulted ? System.Linq.Enumerable.Empty<DatabaseInstance>() : task.Result)
            {
                dbInstances.Add(dbInstance);
                lastDatabase = dbInstance;
            }

            // The marker is set only when the page has at least one instance. An empty or faulted
            // page leaves it unset.
            if (lastDatabase != null)
            {
                // For example, a page ending with instance "db3" yields "db3", to be fed back as
                // MarkerDatabaseInstanceId for the page after it.
                MarkerDatabaseInstanceIdForNextPage.Set(context, lastDatabase.Id.Value);
            }

            // The short-circuit keeps Result from being read on a faulted task, which would
            // rethrow the error.
            bool canHaveNextpage = !task.IsFaulted && task.Result.CanHaveNextPage;

            CanHaveNextPage.Set(context, canHaveNextpage);
            IsRequestFaulted.Set(context, task.IsFaulted);
            // This is true once the wait returns, even for a faulted request, so check
            // IsRequestFaulted for success.
            IsRequestCompleted.Set(context, task.IsCompleted);
            DatabaseInstances.Set(context, dbInstances);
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
