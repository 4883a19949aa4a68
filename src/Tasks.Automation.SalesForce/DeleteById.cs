namespace Tasks.Automation.SalesForce
{
    using System.Activities;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Salesforce.Force;
    using Tasks.Automation.Common;

    /// <summary>
    /// A task that performs DeleteById from Salesforces
    /// </summary>
    public class DeleteById<T> : VIPNativeActivity where T : SFBase, ISFObject
    {
        /// <summary>
        /// Gets or sets Salesforce client object to communicate with the Salesforce database objects
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ForceClient> Client { get; set; }

        /// <summary>
        /// Gets or sets the Salesforce record to delete
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<T> Record { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating whether the object is Deleted
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<bool> IsDeleted { get; set; }

        /// <summary>
        /// Executes the delete control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native code executes.
        /// </param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The object name comes from the record's own type through ISFObject and the Id from
            // SFBase, so the record must already carry a server Id. Only those two values are
            // read.
            Task<bool> deleteResult = this.Client.Get(context).DeleteAsync(this.Record.Get(context).GetSFObjectName(), Record.Get(context).Id);
            // This blocks the workflow thread until the delete finishes. A faulted request is
            // rethrown here wrapped in an AggregateException, so IsDeleted is never set in that
            // case.
            deleteResult.Wait();
            // This passes on the client's own bool unchanged.
            this.IsDeleted.Set(context, deleteResult.Result);
        }

        /// <summary>
        /// Executes the native prologue control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native prologue will start its execution.
        /// </param>
        public override void PreExecute(NativeActivityContext context)
        {
        }

        /// <summary>
        /// Executes the native epilogue control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native epilogue will start its execution.
        /// </param>
        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
