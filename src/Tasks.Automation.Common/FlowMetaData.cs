using System;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Binary serialization stores auto-property backing fields, so renaming properties breaks
    /// saved data.
    /// </summary>
    [Serializable()]
    public class FlowMetaData
    {
        public string Description { get; set; }

        public string Author { get; set; }
    }
}
