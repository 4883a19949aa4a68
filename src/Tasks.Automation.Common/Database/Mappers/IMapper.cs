using System;
using System.Reflection;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Converts a POCO class name and public properties names and types into a database table
    /// </summary>
    public interface IMapper
    {
        TableInfo GetTableInfo(Type pocoType);

        ColumnInfo GetColumnInfo(PropertyInfo pocoProperty);

        /// <summary>
        /// sourceType is the type of the value as it comes from the database. The returned function
        /// converts such a value for assignment to targetProperty.
        /// </summary>
        Func<object, object> GetFromDbConverter(PropertyInfo targetProperty, Type sourceType);

        /// <summary>
        /// Reverse direction: converts a value of sourceProperty into a value to store in the
        /// database.
        /// </summary>
        Func<object, object> GetToDbConverter(PropertyInfo sourceProperty);
    }
}
