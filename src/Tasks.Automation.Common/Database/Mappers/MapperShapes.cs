namespace Tasks.Automation.Common
{
    /// <summary>
    /// Table a POCO maps to (see IMapper).
    /// </summary>
    public class TableInfo
    {
    }

    /// <summary>
    /// Column a POCO property maps to (see IMapper).
    /// </summary>
    public class ColumnInfo
    {
    }

    /// <summary>
    /// Parts of a SQL statement split for paging (see IPagingHelper).
    /// </summary>
    public struct SQLParts
    {
    }
}
