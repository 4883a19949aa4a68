namespace Tasks.Automation.SalesForce
{
    using System;
    using System.Activities;
    using System.ComponentModel;
    using Salesforce.Force;
    using Tasks.Automation.Common;

    /// <summary>
    /// A task that performs an update operation on a Salesforce record
    /// </summary>
    public class Update<T> : VIPNativeActivity where T : SFBase, ISFObject
    {
        /// <summary>
        /// Gets or sets Salesforce client object to communicate with the Salesforce database objects
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ForceClient> Client { get; set; }

        /// <summary>
        /// Gets or sets the Salesforce record to update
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
        /// Executes the update control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native code executes.
        /// </param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
                // Sends the record to the object named by GetSFObjectName, keyed by the record's
                // own Id, so Id must be set before this runs.
                var updateResult = this.Client.Get(context).UpdateAsync(this.RecordToInsert.Get(context).GetSFObjectName(), this.RecordToInsert.Get(context).Id, this.RecordToInsert.Get(context));

                // Blocks until the call finishes. A failed call surfaces here as an
                // AggregateException.
                updateResult.Wait();
                if (!string.IsNullOrEmpty(updateResult.Result.Errors.ToString()))
                {
                    throw new Exception(string.Format("Record cannot be updated: {0}", this.RecordToInsert.Get(context).Id));
                }

                // An update creates no new record, so InsertedID is just the Id of the record that
                // was sent.
                this.InsertedID.Set(context, this.RecordToInsert.Get(context).Id);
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
