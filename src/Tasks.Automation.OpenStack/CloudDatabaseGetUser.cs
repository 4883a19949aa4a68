using System;
using System.Activities;
using Tasks.Automation.Common;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects;
using System.Threading;
using net.openstack.Providers.Rackspace.Objects.Databases;
using net.openstack.Core;
using net.openstack.Core.Collections;
using System.Threading.Tasks;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that fetches one user of a database instance. The output is null if the
    /// request faulted.
    /// </summary>
    public class CloudDatabaseGetUser : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }

        [RequiredArgument]
        public InArgument<string> UserId { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }
        
        public OutArgument<DatabaseUser> DatabaseUser { get; set; }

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

            // UserId is sent as a UserName, so it is matched as the user's name.
            Task<DatabaseUser> task = provider.GetUserAsync(new DatabaseInstanceId(DatabaseInstanceId.Get(context)), 
                                                            new UserName(UserId.Get(context)),
                                                            cancellationToken);

            Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown

            // The fault check must come before Result, because Result on a faulted task rethrows
            // the error.
            DatabaseUser.Set(context, task.IsFaulted ? null : task.Result);

            IsRequestFaulted.Set(context, task.IsFaulted);            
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
