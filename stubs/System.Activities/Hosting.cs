// Plain stand-ins, not engines: WCF hosting of workflows (WorkflowServiceHost) and the SQL Server instance store
// (no SQL Server here). They exist so that the flow runner's dead or optional paths compile and fail clearly.
using System.Runtime.DurableInstancing;

namespace System.ServiceModel.Activities
{
    public class WorkflowServiceHost
    {
        public WorkflowServiceHost(System.Activities.Activity activity, params Uri[] baseAddresses)
        {
            Activity = activity;
        }

        public System.Activities.Activity Activity { get; private set; }

        public void Open()
        {
            throw new NotSupportedException("WCF workflow service hosting is not available in this build.");
        }

        public void Close() { }
    }
}

namespace System.Activities.DurableInstancing
{
    public sealed class SqlWorkflowInstanceStore : InstanceStore
    {
        public SqlWorkflowInstanceStore(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        protected override IAsyncResult BeginTryCommand(InstancePersistenceContext context, InstancePersistenceCommand command, TimeSpan timeout, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("No SQL Server instance store is available here.");
        }
    }
}

namespace System.Activities.Persistence
{
    public abstract class PersistenceParticipant { }
}

namespace System.Activities.Hosting
{
    public interface IWorkflowInstanceExtension { }
}

namespace System.Activities.Validation
{
    public class ValidationSettings { }
}
