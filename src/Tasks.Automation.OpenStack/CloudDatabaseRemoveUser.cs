using System;
using System.Activities;
using Tasks.Automation.Common;
using System.Activities.Validation;

using osrDBO = net.openstack.Providers.Rackspace.Objects.Databases;
using System.Threading;
using net.openstack.Providers.Rackspace;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Removes one user from a database instance and reports a failed request through
    /// IsRequestFaulted.
    /// </summary>
    public class CloudDatabaseRemoveUser : VIPNativeActivity
    {
        #region REQUIRED INPUT/OUTPUT PARAMETERS

        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }
        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }
        [RequiredArgument]
        public InArgument<string> Username { get; set; }

        #endregion REQUIRED INPUT/OUTPUT PARAMETERS

        #region OUTPUT PARAMETERS

        public OutArgument<bool> IsRequestFaulted { get; set; }
        public OutArgument<bool> IsRequestCompleted { get; set; }

        #endregion OUTPUT PARAMETERS

        #region Overridden NativeActivity implementation

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudDatabasesProvider cloudDatabasesProvider = CloudDatabasesProvider.Get(context);
            if (cloudDatabasesProvider == null)
            {
                // A missing provider throws, while a failed request only sets a flag.
                throw new Exception("Cloud Database provider cannot be null");
            }

            // A default token is never signalled, so the removal runs until the provider returns.
            CancellationToken cancellationToken = new CancellationToken();

            var task = cloudDatabasesProvider.RemoveUserAsync(new osrDBO.DatabaseInstanceId(DatabaseInstanceId.Get(context)),
                                                                           new osrDBO.UserName(Username.Get(context)),
                                                                           cancellationToken);
            System.Threading.Tasks.Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown

            IsRequestFaulted.Set(context, task.IsFaulted);
            // WaitAny has no timeout, so this is true even when the removal faulted; check
            // IsRequestFaulted for success.
            IsRequestCompleted.Set(context, task.IsCompleted);
        }

        /// <summary>
        /// Notify progress during the longer informational operations.
        /// </summary>
        /// <param name="obj">Database instance object</param>
        private void NotifyProgress(osrDBO.DatabaseInstance obj)
        {
            return;
        }
        #endregion

        #region IVIPActivity implementation

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        #endregion
    }
}
