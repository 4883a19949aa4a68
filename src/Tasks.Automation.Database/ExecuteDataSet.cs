using System;
using System.Data;

using System.Activities;
using System.ComponentModel;


using System.Data.Common;
using Tasks.Automation.Common;

#region Documentation
/**Activity :ExecuteDataSet
Description : Execute Stored Procedures using ADO.NET
Input Parameters:
	[Mandatory] Provider		Type : string, [Provider invariant name]
	[Mandatory] ConnectionString Type : string
	[Mandatory] Query 		Type : string
Output Parameter:
	[Mandatory] OutDataSet		Type : DataSet, [Reference to System.Data]
*/
#endregion
namespace Tasks.Automation.Database
{
    /// <summary>
    /// Execute Stored Procedures using ADO.NET
    /// Drag activity onto visual Designer Design and set following properties.
    /// Provider					Type : string, [Provider invariant name]
    /// ConnectionString			Type : string
    /// Query						Type : string
    /// </summary>
    public class ExecuteDataSet : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Provider { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ConnectionString { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Query { get; set; }
        [Category("Output Properties")]
        public OutArgument<DataSet> OutDataSet { get; set; }
        [Category("Output Properties")]
        public OutArgument<DataTable> OutDataTable { get; set; }

        public ExecuteDataSet()
        {
            this.BackgroundColorName = Common.BackgroundColors.Database;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Provider must be an invariant name registered with DbProviderFactories, or
            // GetFactory throws before any connection exists. The using block disposes the
            // connection even if Open or the query throws.
            using (DbConnection dbConnection = DbProviderFactories.GetFactory(Provider.Get(context)).CreateConnection())
            {
                dbConnection.ConnectionString = ConnectionString.Get(context);

                dbConnection.Open();

                DataSet ds = new DataSet();

                using (DbCommand dbCommand = dbConnection.CreateCommand())
                {
                    dbCommand.CommandText = Query.Get(context);
                    dbCommand.Connection = dbConnection;

                    // DataTable.Load keeps only the first result set, so a procedure that returns
                    // several result sets still yields a single table.
                    using (IDataReader datareader = dbCommand.ExecuteReader())
                    {
                        DataTable dt = new DataTable();
                        dt.Load(datareader);
                        // OutDataTable and the only table in OutDataSet are the same instance, so
                        // a change made through one shows in the other. A query with no rows gives
                        // a table with its columns and no rows.
                        OutDataTable.Set(context, dt);
                        ds.Tables.Add(dt);
                    }
                }

                // If ExecuteReader or Load throws, OutDataSet is never assigned.
                OutDataSet.Set(context, ds);
                dbConnection.Close();
            }
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
