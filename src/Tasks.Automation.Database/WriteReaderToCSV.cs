using System;
using System.Activities;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using Tasks.Automation.Common;
using System.IO;
using System.Linq;

#region Documentation
/**
Activity : WriteReaderToCSV
Description : Write DataReader to CSV File
Note: It doesnt process the _extenstionData column of the DataReader
Input Parameters:
	(Setting the below parameter writes the Header information in the file. It considers headers names in the DataReader)
	[Mandatory] IncludeHeaders		Type : System.Nullable<bool>
*/
#endregion
namespace Tasks.Automation.Database
{
    /// <summary>
    /// Write DataReader to CSV File
    /// </summary>
    public class WriteReaderToCSV : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> DestinationFilePath { get; set; }
        [Category("Input Properties")]
        public new InArgument<string> Separator { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IDataReader> InDataReader { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Nullable<bool>> IncludeHeaders { get; set; }

        public WriteReaderToCSV()
        {
            BackgroundColorName = BackgroundColors.Database;
            Separator = ",";
        }
        
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // An unset IncludeHeaders means headers are written.
            if (!IncludeHeaders.Get(context).HasValue)
                IncludeHeaders.Set(context, true);
            if (String.IsNullOrEmpty(Separator.Get(context)))
                Separator.Set(context, ",");

            string finalFilePath = DestinationFilePath.Get(context);
            // Relative paths are resolved against the flow's location before the file is opened.
            if (!Path.IsPathRooted(finalFilePath))
                finalFilePath = Common.HelperFunctions.ConvertFlowRelativePathToAbsolute(finalFilePath);

            ToCsv(InDataReader.Get(context), finalFilePath, IncludeHeaders.Get(context).GetValueOrDefault(), Separator.Get(context));
        }

        public void ToCsv(IDataReader dataReader, string fileName, bool includeHeaderAsFirstRow, string Separator)
        {
            // Opens with append false, so an existing file at this path is overwritten rather than
            // extended.
            using (StreamWriter outPut = new StreamWriter(fileName, false))
            {
                StringBuilder sb = null;
                bool ext_record = false;
                int extIndex = -1;
                // Finds the "extensiondata" column up front, ignoring case, so data rows skip it
                // even when no header row is written.
                for (int index = 0; index < dataReader.FieldCount; index++)
                    if (String.Equals(dataReader.GetName(index), "extensiondata", StringComparison.OrdinalIgnoreCase))
                        extIndex = index;
                if (includeHeaderAsFirstRow)
                {
                    sb = new StringBuilder();
                    for (int index = 0; index < dataReader.FieldCount; index++)
                    {
                        ext_record = false;
                        if (dataReader.GetName(index) != null)
                        {
                            // The skipped column gets neither a name nor a following separator, so
                            // the header stays aligned with the data rows.
                            if (dataReader.GetName(index).ToLower() != "extensiondata")
                                sb.Append(dataReader.GetName(index));
                            else
                            {
                                extIndex = index;
                                ext_record = true;
                            }
                        }
                        if (index < dataReader.FieldCount - 1 && !ext_record)
                            sb.Append(Separator);
                    }
                    outPut.WriteLine(sb.ToString());
                }

                while (dataReader.Read())
                {
                    sb = new StringBuilder();
                    for (int fieldIndex = 0; fieldIndex < dataReader.FieldCount; fieldIndex++)
                    {
                        if (extIndex == fieldIndex)
                            continue;
                        // A DBNull value leaves the cell empty, but its separator is still written
                        // so later columns keep their position.
                        if (!dataReader.IsDBNull(fieldIndex))
                        {
                            string _value = dataReader.GetValue(fieldIndex).ToString();
                            // Only string-typed columns are quoted; numbers, dates and other types
                            // go out as their plain ToString text.
                            if (dataReader.GetFieldType(fieldIndex) == typeof(string))
                            {
                                // Quotes are doubled before wrapping, so He said "hi" becomes "He
                                // said ""hi""".
                                if (_value.IndexOf("\"") >= 0)
                                    _value = _value.Replace("\"", "\"\"");

                                // A value is wrapped in quotes when it holds the separator, a
                                // quote or a line break, so it stays one field.
                                if (_value.IndexOf(Separator) >= 0 || _value.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
                                    _value = "\"" + _value + "\"";
                            }

                            sb.Append(_value);
                        }
                        if (fieldIndex < dataReader.FieldCount - 1)
                            sb.Append(Separator);
                    }

                    outPut.WriteLine(sb.ToString());
                }
                // The reader is closed here, so the caller cannot read from it again after this
                // activity runs.
                dataReader.Close();
                outPut.Close();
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
