// Stands in for PetaPoco 5.x's mapping attributes and the TableInfo/ColumnInfo/SQLParts types named by PetaPoco's interfaces.
using System;

namespace PetaPoco
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableNameAttribute : Attribute
    {
        public TableNameAttribute(string tableName) { Value = tableName; }
        public string Value { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute(string primaryKey) { Value = primaryKey; AutoIncrement = true; }
        public string Value { get; private set; }
        public bool AutoIncrement { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExplicitColumnsAttribute : Attribute
    {
    }

    /// <summary>
    /// This attribute takes no column name here, so a mapped property always uses its own name;
    /// PetaPoco's ColumnAttribute can also name the column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
    }

    public class TableInfo
    {
    }

    public class ColumnInfo
    {
    }

    public struct SQLParts
    {
    }

    public class Sql
    {
        public Sql(string sql, params object[] args) { SQL = sql; Arguments = args; }
        public string SQL { get; private set; }
        public object[] Arguments { get; private set; }
    }

    public class Page<T>
    {
        public long CurrentPage { get; set; }
        public long TotalPages { get; set; }
        public long TotalItems { get; set; }
        public long ItemsPerPage { get; set; }
        public System.Collections.Generic.List<T> Items { get; set; }
    }
}
