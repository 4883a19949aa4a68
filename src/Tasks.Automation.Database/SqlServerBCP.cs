using System;
using System.Data;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.Data.SqlClient;
using Tasks.Automation.Common;

#region Documentation
/**
Activity : SQLServerBCP
Description : Imports DataRows to a Table in SQLServer
Input Parameters:
	[Mandatory] ConnectionString 	Type : string
	[Mandatory] DestinationTableName Type : string
	[Optional] InDataTable 		Type : DataTable
	[Optional] InDataReader 		Type : IDataReader
	[Optional] CheckConstraints 	Type : bool
	[Optional] KeepIdentity 		Type : bool
	[Optional] TableLock 			Type : bool
	[Optional] KeepNulls 			Type : bool
	[Optional] FireTriggers 		Type : bool
	[Optional] UseInternalTransaction 	Type : bool
	[Optional] EnableStreaming 		Type : bool
	[Optional] BatchSize 			Type : int
	[Optional] BulkCopyTimeout 		Type : int
	[Optional] CommaSeparateColumnMapping, Format -> Col=Col2,Col3=Col4 OR 1=2,2=3,3=1	Type : string
	[Optional] CommaSeparateColumnMappingIsOrdinalBased Type : bool
Output Parameters : None
*/
#endregion
namespace Tasks.Automation.Database
{
    /// <summary>
    /// Imports DataRows to a Table in SQLServer
    /// </summary>
    public class SqlServerBCP : Common.VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ConnectionString { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> DestinationTableName { get; set; }
        [Category("Input Properties")]
        public InArgument<IDataReader> InDataReader { get; set; }
        [Category("Input Properties")]
        public InArgument<DataTable> InDataTable { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> CheckConstraints { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> KeepIdentity { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> TableLock { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> KeepNulls { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> FireTriggers { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> UseInternalTransaction { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> EnableStreaming { get; set; }
        [Category("Input Properties")]
        public InArgument<int?> BatchSize { get; set; }
        [Category("Input Properties")]
        public InArgument<int?> BulkCopyTimeout { get; set; }
        
        [Category("Input Properties")]
        [Description("Format -> Col=Col2,Col3=Col4 OR 1=2,2=3,3=1")]
        public InArgument<string> CommaSeparateColumnMapping { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> CommaSeparateColumnMappingIsOrdinalBased { get; set; }

        public SqlServerBCP()
        {
            this.BackgroundColorName = Common.BackgroundColors.Database;
        }

        /// <summary>
        /// Builds options and column mappings from the optional inputs, then writes InDataReader
        /// and/or InDataTable to DestinationTableName.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // With no mapping text, no ColumnMappings are added, so SqlBulkCopy pairs source and
            // destination columns by position.
            Dictionary<string, string> columnMapping = new Dictionary<string, string>();
            if (!String.IsNullOrEmpty(CommaSeparateColumnMapping.Get(context)))
                columnMapping = HelperFunctions.GetDictionary(CommaSeparateColumnMapping.Get(context), ",", "=");

            // An unset nullable flag counts as false, so only flags set to true are added to
            // Default.
            var sqlBulkCopyOptions = SqlBulkCopyOptions.Default;

            if (CheckConstraints.Get(context).GetValueOrDefault())
                sqlBulkCopyOptions |= SqlBulkCopyOptions.CheckConstraints;
            if (KeepIdentity.Get(context).GetValueOrDefault())
                sqlBulkCopyOptions |= SqlBulkCopyOptions.KeepIdentity;
            if (TableLock.Get(context).GetValueOrDefault())
                sqlBulkCopyOptions |= SqlBulkCopyOptions.TableLock;
            if (KeepNulls.Get(context).GetValueOrDefault())
                sqlBulkCopyOptions |= SqlBulkCopyOptions.KeepNulls;
            if (FireTriggers.Get(context).GetValueOrDefault())
                sqlBulkCopyOptions |= SqlBulkCopyOptions.FireTriggers;
            if (UseInternalTransaction.Get(context).GetValueOrDefault())
                sqlBulkCopyOptions |= SqlBulkCopyOptions.UseInternalTransaction;

            // SqlBulkCopy opens its own connection from this string, and disposal closes it.
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConnectionString.Get(context), sqlBulkCopyOptions))
            {

                bulkCopy.DestinationTableName = DestinationTableName.Get(context);

                //Do Column Mapping
                if (columnMapping.Count > 0)
                {
                    foreach (var item in columnMapping)
                    {
                        SqlBulkCopyColumnMapping columnMap = null;
                        // One flag covers every pair. In ordinal mode both sides must parse as
                        // Int32, or the whole activity throws before any rows are written.
                        // Ordinals are zero-based: "1=2,2=3" sends source column 1 to destination
                        // column 2.
                        if (CommaSeparateColumnMappingIsOrdinalBased.Get(context).GetValueOrDefault())
                        {
                            int sourceIndex = Int32.Parse(item.Key);
                            int destinationIndex = Int32.Parse(item.Value);
                            columnMap = new SqlBulkCopyColumnMapping() { SourceOrdinal = sourceIndex, DestinationOrdinal = destinationIndex };
                        }
                        else
                        {
                            // "Col=Col2" sends source column Col to destination column Col2. Once
                            // any mapping exists, only mapped columns are copied.
                            columnMap = new SqlBulkCopyColumnMapping() { SourceColumn = item.Key, DestinationColumn = item.Value };
                        }
                        bulkCopy.ColumnMappings.Add(columnMap);
                    }
                }

                // Streaming only affects the IDataReader source.
                if (EnableStreaming.Get(context).GetValueOrDefault())
                    bulkCopy.EnableStreaming = true;
                // A zero or negative BatchSize keeps the default of 0, which sends all rows as one
                // batch.
                if (BatchSize.Get(context).GetValueOrDefault() > 0)
                    bulkCopy.BatchSize = BatchSize.Get(context).GetValueOrDefault();
                // A zero or negative BulkCopyTimeout keeps the 30-second default, so 0 here does
                // not remove the limit.
                if (BulkCopyTimeout.Get(context).GetValueOrDefault() > 0)
                    bulkCopy.BulkCopyTimeout = BulkCopyTimeout.Get(context).GetValueOrDefault();

                // The two sources are independent. If both are set, reader rows go first, then
                // table rows, in separate writes, so a failure in the second write leaves the
                // first write's rows in place. If neither is set, nothing is written.
                if (InDataReader.Get(context) != null)
                    bulkCopy.WriteToServer(InDataReader.Get(context));
                if (InDataTable.Get(context) != null)
                    bulkCopy.WriteToServer(InDataTable.Get(context));
                bulkCopy.Close();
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
