using System.Activities;
using System.ComponentModel;
using System.Data;
using Tasks.Automation.Common;

namespace Tasks.Automation.Common
{
    public class DataReaderToDataTable : VIPNativeActivity
    {
        /// <summary>
        /// The DataReader object which needs to be converted
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IDataReader> DataReader { get; set; }

        /// <summary>
        /// The converted DataTable object
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<DataTable> OutDataTable { get; set; }

        /// <summary>
        /// Performs the data reader to data table conversion
        /// </summary>
        /// <param name="context"></param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Load consumes the first result set of the reader and infers the table's columns from
            // the reader's schema, so the same reader cannot be read again afterwards.
            DataTable table = new DataTable();
            table.Load(this.DataReader.Get(context));
            OutDataTable.Set(context, table);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
