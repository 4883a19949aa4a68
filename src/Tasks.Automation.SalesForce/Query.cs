namespace Tasks.Automation.SalesForce
{
    using System.Activities;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Salesforce.Common.Models;
    using Salesforce.Force;
    using Tasks.Automation.Common;

    /// <summary>
    /// A task that performs SELECT FROM operation on Salesforce object. The result of the operation is stored in a specified list variable.
    /// </summary>
    public class Query<T> : VIPNativeActivity where T : SFBase
    {
        /// <summary>
        /// Gets or sets Salesforce client object to communicate with the Salesforce database objects
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ForceClient> Client { get; set; }

        /// <summary>
        /// Gets or sets the SELECT SOQL script
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> SelectQuery { get; set; }

        /// <summary>
        /// Gets or sets the output record list storage variable
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<List<T>> Records { get; set; }

        /// <summary>
        /// Executes the Query for SELECT FROM SOQL control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native code executes.
        /// </param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // SelectQuery is sent exactly as given. This call returns only the first batch of the
            // result.
            var sourceQuery = this.Client.Get(context).QueryAsync<T>(this.SelectQuery.Get(context));
            sourceQuery.Wait();
            QueryResult<T> initialRecords = sourceQuery.Result;
            List<T> allRecords = new List<T>();
            // The first batch is kept before any continuation links are followed, so records stay
            // in server order.
            allRecords.AddRange(initialRecords.Records);

            var nextRecordsURL = initialRecords.NextRecordsUrl;

            // A null or empty NextRecordsUrl means the first batch already held the whole result,
            // and no continuation call is made.
            if (!string.IsNullOrEmpty(nextRecordsURL))
            {
                // The loop ends only when a batch arrives without a next link. For example, a
                // first batch of 2000 rows and one continuation of 500 gives two calls and 2500
                // records.
                while (true)
                {
                    var sourceQueryContinuation = this.Client.Get(context).QueryContinuationAsync<T>(nextRecordsURL);
                    sourceQueryContinuation.Wait();
                    var tempRecordsResult = sourceQueryContinuation.Result;
                    allRecords.AddRange(tempRecordsResult.Records);

                    if (string.IsNullOrEmpty(tempRecordsResult.NextRecordsUrl))
                    {
                        break;
                    }
                    else
                    {
                        // The loop moves to the next link here. Without this, the same batch would
                        // be fetched again on every pass.
                        nextRecordsURL = tempRecordsResult.NextRecordsUrl;
                    }
                }
            }

            // The list is assigned once, after all batches are read. A query matching nothing
            // yields an empty list, not null.
            this.Records.Set(context, allRecords);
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
