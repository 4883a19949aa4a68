using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Tasks.Automation.Common;

namespace Tasks.Automation.Common
{
    public class IEnumerableToDataReader<T> : VIPNativeActivity
    {
        /// <summary>
        /// Enumerable list which contains the collection which needs to be converted. Each item in the list needs to be an atomic datatype.
        /// </summary>
        /// <typeparam name="T">The type of the list items.</typeparam>
        /// <returns>A Data Reader object which can be consumed to export the contents to a DataTable/DataViiew/Excel etc</returns>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IEnumerable<T>> List { get; set; }

        /// <summary>
        /// The DataReader object after conversion
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<IDataReader> OutDataReader { get; set; }

        /// <summary>
        /// Perform the conversion.
        /// </summary>
        /// <param name="context"></param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // A null list leaves OutDataReader unset, so later activities get its default value
            // rather than an error.
            if (List.Get(context) != null)
            {
                // The reader is passed on without being read here. Whoever consumes OutDataReader
                // does the reading, for example DataReaderToDataTable.
                var dataReader = List.Get(context).GetDataReader();
                OutDataReader.Set(context, dataReader);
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
