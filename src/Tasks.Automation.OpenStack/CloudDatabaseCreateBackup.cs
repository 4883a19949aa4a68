using System.Activities;
using net.openstack.Core;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.Common;
using System.Threading;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Reports a failed request through IsRequestFaulted rather than by throwing; only a null
    /// provider throws.
    /// </summary>
    public class CloudDatabaseCreateBackup : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }

        [RequiredArgument]
        public InArgument<string> BackupName { get; set; }

        [RequiredArgument]
        public InArgument<string> BackupDescription { get; set; }

        [RequiredArgument]
        public InArgument<bool?> WaitForCompletion { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }

        public OutArgument<Backup> Backup { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudDatabasesProvider service = CloudDatabasesProvider.Get(context);
            if (service == null)
            {
                throw new System.Exception("Cloud Database provider cannot be null");
            }
            // This token is never cancelled, so with RequestCompleted the activity blocks until
            // the backup finishes or fails.
            CancellationToken cancellationToken = new CancellationToken(false);

            BackupConfiguration configuration = new BackupConfiguration(new DatabaseInstanceId(DatabaseInstanceId.Get(context)),
                 BackupName.Get(context), BackupDescription.Get(context));
            // Without waiting, the task ends once the request is accepted, so Backup may describe
            // a backup still in progress. A null WaitForCompletion counts as false.
            AsyncCompletionOption asyncCompletionOption = AsyncCompletionOption.RequestSubmitted;
            if (WaitForCompletion.Get(context).GetValueOrDefault())
            {
                asyncCompletionOption = AsyncCompletionOption.RequestCompleted;
            }
            // The final null passes no progress callback.
            var task = service.CreateBackupAsync(configuration, asyncCompletionOption, cancellationToken, null);
            System.Threading.Tasks.Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown

            // Result is read only on success, because reading it on a faulted task throws.
            Backup.Set(context, task.IsFaulted ? null : task.Result);
            IsRequestFaulted.Set(context, task.IsFaulted);
        }

        private void NotifyProgress(DatabaseInstance obj)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
