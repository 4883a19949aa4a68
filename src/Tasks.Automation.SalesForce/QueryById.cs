namespace Tasks.Automation.SalesForce
{
    using System.Activities;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Salesforce.Common.Models;
    using Salesforce.Force;
    using Tasks.Automation.Common;

    /// <summary>
    /// A task that performs QueryById from Salesforces
    /// </summary>
    public class QueryById<T> : VIPNativeActivity where T : SFBase, ISFObject
    {
        /// <summary>
        /// Gets or sets Salesforce client object to communicate with the Salesforce database objects
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ForceClient> Client { get; set; }

        /// <summary>
        /// Gets or sets the Salesforce record to look up by its ID
        /// </summary>
        [RequiredArgument]
        [Category("Input Output Arguments")]
        public InOutArgument<T> Record { get; set; }

        /// <summary>
        /// Executes the query by ID control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native code executes.
        /// </param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Only the object name and the Id of the incoming record are used. Its other fields
            // are not sent and have no effect on the lookup.
            Task<T> queryResult = this.Client.Get(context).QueryByIdAsync<T>(this.Record.Get(context).GetSFObjectName(), this.Record.Get(context).Id);
            queryResult.Wait();
            // The InOutArgument is replaced with the instance returned by the client, so callers
            // see the fetched record instead of the one they passed in. Edits made to the old
            // instance are not carried over.
            this.Record.Set(context, queryResult.Result);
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
