namespace Tasks.Automation.Common
{
    public interface IPagingHelper
    {
        /// <summary>
        /// Try pattern: the result says whether the split succeeded. Check it before using parts.
        /// </summary>
        bool SplitSQL(string sql, out SQLParts parts);
    }
}
