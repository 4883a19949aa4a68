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
    /// Workflow activity that creates a user on a database instance and gives it access to the
    /// listed databases.
    /// </summary>
    public class CloudDatabaseCreateUserInDatabaseInstance : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudDatabasesProvider> CloudDatabasesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> DatabaseInstanceId { get; set; }

        [RequiredArgument]
        public InArgument<string> Username { get; set; }

        [RequiredArgument]
        public InArgument<string> Password { get; set; }

        [RequiredArgument]
        public InArgument<string> CommaSeparatedDatabaseNames { get; set; }

        public OutArgument<bool> IsRequestFaulted { get; set; }
        public OutArgument<bool> IsRequestCompelted { get; set; }        

        public override void ExecuteActivity(NativeActivityContext context)
        {           
            CloudDatabasesProvider provider = CloudDatabasesProvider.Get(context);
            if (provider == null)
            {
                throw new Exception("Cloud Database provider cannot be null");
            }

            // A default token can never be cancelled, so the request runs until the provider
            // finishes or faults.
            CancellationToken cancellationToken = new CancellationToken();
            UserConfiguration userConfiguration = null;
            List<string> databaseNames = HelperFunctions.GetList(CommaSeparatedDatabaseNames.Get(context), ",", true);
            List<DatabaseName> databases = new List<DatabaseName>();

            // Each name from the split becomes one DatabaseName, in the same order.
            foreach (string dbName in databaseNames)
            {
                databases.Add(new DatabaseName(dbName));
            }

            userConfiguration = new UserConfiguration(new UserName(Username.Get(context)), 
                                                      Password.Get(context), 
                                                      databases.ToArray());

            Task task = provider.CreateUserAsync(new DatabaseInstanceId(DatabaseInstanceId.Get(context)), 
                                                 userConfiguration,
                                                 cancellationToken);            

            Task.WaitAny(task); // a fault is reported in IsRequestFaulted, not thrown
            
            IsRequestFaulted.Set(context, task.IsFaulted);
            // This is true once the wait returns, even for a faulted request, so check
            // IsRequestFaulted for success.
            IsRequestCompelted.Set(context, task.IsCompleted);           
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
