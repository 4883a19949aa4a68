namespace Tasks.Automation.SalesForce
{
    using System;
    using System.Activities;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Salesforce.Force;
    using Tasks.Automation.Common;

    /// <summary>
    /// A task that performs an insert operation of a Salesforce record
    /// </summary>
    public class Insert<T> : VIPNativeActivity where T : SFBase, ISFObject
    {
        /// <summary>
        /// Gets or sets Salesforce client object to communicate with the Salesforce database objects
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ForceClient> Client { get; set; }

        /// <summary>
        /// Gets or sets the Salesforce record to insert
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<T> RecordToInsert { get; set; }

        /// <summary>
        /// Gets or sets the inserted record ID.
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<string> InsertedID { get; set; }

        /// <summary>
        /// Executes the insert control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native code executes.
        /// </param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
                // The whole record is sent as the body. The object name is taken from the record's
                // type, for example "Lead" for SFLead.
                Task<string> insertResult = this.Client.Get(context).CreateAsync(this.RecordToInsert.Get(context).GetSFObjectName(), this.RecordToInsert.Get(context));

                // This blocks until the insert completes. A faulted request is rethrown here as an
                // AggregateException before the id check runs.
                insertResult.Wait();
                // A null or empty id counts as a failed insert, so InsertedID is set only when the
                // server returned an id.
                if (!string.IsNullOrEmpty(insertResult.Result))
                {
                    this.InsertedID.Set(context, insertResult.Result);
                }
                else
                {
                    // With no server id to report, the record is named by its
                    // LocalRecordIdentifier in the message.
                    throw new Exception(string.Format("Record cannot be inserted: {0}", this.RecordToInsert.Get(context).LocalRecordIdentifier));
                }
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
