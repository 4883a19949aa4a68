using System;
using System.Collections.Generic;
using System.Activities;
using Tasks.Automation.Common;
using System.Activities.Validation;

using System.Threading;
using net.openstack.Providers.Rackspace.Objects;
using net.openstack.Core.Collections;
using net.openstack.Providers.Rackspace.Objects.Databases;
using net.openstack.Providers.Rackspace;
using net.openstack.Core;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that lists the names of the databases a user can access on one instance.
    /// </summary>
    public class CloudDatabaseListDatabaseUserAccess : VIPNativeActivity
    {
        #region REQUIRED INPUT PARAMETERS

        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        #endregion REQUIRED INPUT PARAMETERS

        #region OPTIONAL INPUT PARAMETERS

        public InArgument<string> DatabaseInstanceId { get; set; }
        public InArgument<string> DatabaseUsername { get; set; }

        #endregion OPTIONAL INPUT PARAMETERS

        #region OUTPUT PARAMETERS

        public OutArgument<List<String>> Databases { get; set; }
        public OutArgument<bool> IsRequestFaulted { get; set; }
        public OutArgument<bool> IsRequestCompleted { get; set; }

        #endregion OUTPUT PARAMETERS

        #region Overridden NativeActivity implementation

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudDatabasesProvider cloudDatabasesProvider = CloudDatabasesProvider.Get(context);
            if (cloudDatabasesProvider == null)
            {
                throw new Exception("Cloud Database provider cannot be null");
            }

            // A default token can never be cancelled, so the wait ends only when the provider
            // finishes or faults.
            CancellationToken cancellationToken = new CancellationToken();

            // Both optional inputs are wrapped and sent as they are, with no empty check, unlike
            // the marker handling in the list activities.
            var task = cloudDatabasesProvider.ListUserAccessAsync(new DatabaseInstanceId(DatabaseInstanceId.Get(context)), new UserName(DatabaseUsername.Get(context)), cancellationToken);
            System.Threading.Tasks.Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown

            List<string> databaseNames = new List<string>();
            // A fault yields an empty list rather than null, so Databases can always be iterated.
            foreach (DatabaseName dbName in task.IsFaulted ? System.Linq.Enumerable.Empty<DatabaseName>() : task.Result)
            {
                // Only the plain string of each DatabaseName is kept, so the output holds no
                // provider types.
                databaseNames.Add(dbName.Value);
            }

            IsRequestFaulted.Set(context, task.IsFaulted);
            // This is true once the wait returns, even for a faulted request, so check
            // IsRequestFaulted for success.
            IsRequestCompleted.Set(context, task.IsCompleted);
            Databases.Set(context, databaseNames);

        }
        /// <summary>
        /// Notify progress during the longer informational operations.
        /// </summary>
        /// <param name="obj">Database instance object</param>
        private void NotifyProgress(DatabaseInstance obj)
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
