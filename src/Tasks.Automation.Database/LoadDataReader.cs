using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

using Tasks.Automation.Common;

#region Documentation
/**
Activity : LoadDataReader
Description : Provider to Setup DataReader since some Operations needs to stay inside the Reader Using block.
Input Parameters: 
	[Mandatory] Provider			Type : string, [Reference to System.Data.OleDb, System.Data.SqlClient]
	[Mandatory] ConnectionString 	Type : string
	[Mandatory] CommandTimeout 		Type : int
	[Mandatory] Query				Type : string
Output Parameter:
	[Mandatory] OutDataReader		Type : IDataReader [Reference to System.Data]
	
Other Properties:
	[Optional] Children		Type : Collection<Activity>, Set of *InnerActivities* like DataRowLoop, CallFlow, HelperSequence etc.
*/
#endregion
namespace Tasks.Automation.Database
{
    [Designer(typeof(LoadDataReaderDesign))]
    public class LoadDataReader : VIPNativeActivity
    {
        [DefaultValue(null)]
        private Collection<Activity> _children;

        [Browsable(false)]
        public Collection<Activity> Children
        {
            // Created on first access so designers, XAML loading and CacheMetadata never see a
            // null collection.
            get { return _children ?? (_children = new Collection<Activity>()); }
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ConnectionString { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> CommandTimeout { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Provider { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Query { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Children must be declared to the runtime before ScheduleActivity will accept them.
            metadata.SetChildrenCollection(Children);
            base.CacheMetadata(metadata);
        }

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<IDataReader> OutDataReader { get; set; }

        public LoadDataReader()
        {
            this.BackgroundColorName = Common.BackgroundColors.Database;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Provider is a registered invariant name such as "System.Data.SqlClient"; an
            // unregistered name makes GetFactory throw.
            DbProviderFactory factory = DbProviderFactories.GetFactory(Provider.Get(context));
            IDbConnection connection = factory.CreateConnection();
            connection.ConnectionString = ConnectionString.Get(context);
            // Nothing here closes the connection directly. It closes only when the reader opened
            // with CommandBehavior.CloseConnection is closed.
            connection.Open();

            IDbCommand dbCommand = factory.CreateCommand();
            // The timeout is in seconds.
            dbCommand.CommandTimeout = CommandTimeout.Get(context);
            dbCommand.Connection = connection;
            dbCommand.CommandText = Query.Get(context);

            // the reader belongs to this run (its out argument) and closes the connection with it
            OutDataReader.Set(context, dbCommand.ExecuteReader(CommandBehavior.CloseConnection));
            //API - Get Ready to execute Child Activities.
            CallInnerActivities(context, 0);
        }

        /// <summary>
        /// Children run one at a time in collection order. Once the counter passes the last one the
        /// reader is closed, which also closes the connection. Example: with 3 children, indices 0,
        /// 1 and 2 are scheduled, and 3 closes. With no children the reader closes at once.
        /// </summary>
        private void CallInnerActivities(NativeActivityContext context, int activityCounter)
        {
            if (activityCounter < this.Children.Count)
            {
                context.ScheduleActivity(Children[activityCounter], OnActivityCompleted, OnActivityFaulted);
            }
            else
            {
                //Close DataReader and Connection.
                CloseReaderAndConnection(context);
            }
        }
        /// <summary>
        /// incase of fault, close the DataReader and Connection.
        /// </summary>
        /// <param name="faultContext"></param>
        /// <param name="propagatedException"></param>
        /// <param name="propagatedFrom"></param>
        private void OnActivityFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            // The reader is closed on fault, but the fault is not marked handled, so it still
            // propagates.
            CloseReaderAndConnection(faultContext);
        }

        /// <summary>
        /// The next index comes from the completed child's position, so the order always follows
        /// Children.
        /// </summary>
        private void OnActivityCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            // Schedule the next activity
            CallInnerActivities(context, Children.IndexOf(completedInstance.Activity) + 1);
        }

        private void CloseReaderAndConnection(NativeActivityContext context)
        {
            // The null check covers a reader that was never set. The IsClosed check skips a reader
            // that a child already closed.
            IDataReader _dataReader = OutDataReader.Get(context);
            if (_dataReader != null && !_dataReader.IsClosed)
                _dataReader.Close();
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
