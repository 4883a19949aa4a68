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
    /// Workflow activity that enables the root user on a database instance and returns its
    /// credentials.
    /// </summary>
    public class CloudDatabaseEnableRoorUserInDatabaseInstance : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }
        
        public OutArgument<RootUser> OutRootUser { get; set; }
        public OutArgument<string> OutRootUserName { get; set; }
        public OutArgument<string> OutRootUserPassword { get; set; }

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

            Task<RootUser> task = provider.EnableRootUserAsync(new DatabaseInstanceId(DatabaseInstanceId.Get(context)), 
                                                 cancellationToken);

            Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown

            IsRequestFaulted.Set(context, task.IsFaulted);

            // Result is guarded because reading it on a faulted task rethrows the error.
            OutRootUser.Set(context, task.IsFaulted ? null : task.Result);
            // Name and password are set only for a successful, non-null result. Otherwise both
            // outputs stay unset.
            if (!task.IsFaulted && task.Result != null)
            {
                OutRootUserName.Set(context, task.Result.Name);
                OutRootUserPassword.Set(context, task.Result.Password);
            }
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
