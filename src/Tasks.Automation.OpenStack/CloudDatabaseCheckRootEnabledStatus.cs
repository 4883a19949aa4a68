using System.Activities;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.Common;
using System.Threading;

namespace Tasks.Automation.OpenStack
{
    public class CloudDatabaseCheckRootEnabledStatus : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }

        public OutArgument<bool> IsRootEnabled { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudDatabasesProvider service = CloudDatabasesProvider.Get(context);
            if (service == null)
            {
                throw new System.Exception("Cloud Database provider cannot be null");
            }
            // This token is never cancelled, so the wait below has no timeout.
            CancellationToken cancellationToken = new CancellationToken(false);
            var task = service.CheckRootEnabledStatusAsync(new DatabaseInstanceId(DatabaseInstanceId.Get(context)), cancellationToken);
            System.Threading.Tasks.Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown

            // Result is read only when the task did not fault, because reading it on a faulted
            // task throws. A null result counts as not enabled.
            IsRootEnabled.Set(context, !task.IsFaulted && task.Result.GetValueOrDefault());
            IsRequestFaulted.Set(context, task.IsFaulted);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
