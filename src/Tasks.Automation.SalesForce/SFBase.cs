namespace Tasks.Automation.SalesForce
{
    using System;
    using System.Data;
    using System.Reflection;
    using Newtonsoft.Json;
    using Tasks.Automation.Common;

    /// <summary>
    /// The base class of the Salesforce record objects
    /// </summary>
    public class SFBase : IDataReaderLoadable
    {
        /// <summary>
        /// Gets or sets the Salesforce record ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the record in its local source; it is not sent to Salesforce
        /// </summary>
        [JsonIgnore]
        public string LocalRecordIdentifier { get; set; }

        /// <summary>
        /// Loads the instance from a given IDataReader: each column goes into the property of the same name
        /// </summary>
        /// <param name="dataReader">
        /// The IDataReader instance to load the instance from.
        /// </param>
        public virtual void LoadFromDataReader(IDataReader dataReader)
        {
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                // Column names match property names ignoring case. Columns with no matching
                // writable public property are skipped.
                PropertyInfo property = this.GetType().GetProperty(dataReader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // A DBNull column leaves the property's current value unchanged.
                if (property != null && property.CanWrite && !dataReader.IsDBNull(i))
                {
                    //a nullable property takes its underlying type, an enum its name or number
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    // Enum names are parsed ignoring case. Other values are converted: a column
                    // value "42" becomes 42 for an int property, and a value that cannot convert
                    // throws.
                    property.SetValue(this, type.IsEnum ? Enum.Parse(type, dataReader.GetValue(i).ToString(), true) : Convert.ChangeType(dataReader.GetValue(i), type));
                }
            }
        }
    }
}
