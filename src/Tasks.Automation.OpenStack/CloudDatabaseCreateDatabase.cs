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
    /// Creates one database in an existing instance and reports the outcome through flags rather
    /// than exceptions; only a null provider throws.
    /// </summary>
    public class CloudDatabaseCreateDatabase : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseName { get; set; }

        [RequiredArgument]
        public InArgument<string> CharacterSet { get; set; }

        [RequiredArgument]
        public InArgument<string> Collation { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }
        public OutArgument<bool> IsRequestCompleted { get; set; }        

        public override void ExecuteActivity(NativeActivityContext context)
        {           
            CloudDatabasesProvider provider = CloudDatabasesProvider.Get(context);
            if (provider == null)
            {
                throw new Exception("Cloud Database provider cannot be null");
            }

            // The default token is never cancelled, so the wait below has no timeout.
            CancellationToken cancellationToken = new CancellationToken();            
            DatabaseConfiguration databaseConfiguration = null;

            // CharacterSet and Collation are sent only when both are non-empty. If either is
            // empty, neither is sent.
            if (!String.IsNullOrEmpty(CharacterSet.Get(context)) && !String.IsNullOrEmpty(Collation.Get(context)))
            {
                databaseConfiguration = new DatabaseConfiguration(new DatabaseName(DatabaseName.Get(context)), CharacterSet.Get(context), Collation.Get(context));
            }
            else
            {
                databaseConfiguration = new DatabaseConfiguration(new DatabaseName(DatabaseName.Get(context)));
            }

            Task task = provider.CreateDatabaseAsync(new DatabaseInstanceId(DatabaseInstanceId.Get(context)), 
                                                     databaseConfiguration,
                                                     cancellationToken);            

            Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown
            
            IsRequestFaulted.Set(context, task.IsFaulted);
            // After the wait the task has finished, so IsCompleted is true after a fault as well.
            // Read IsRequestFaulted to tell success from failure.
            IsRequestCompleted.Set(context, task.IsCompleted);           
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
