using System.Collections.Generic;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Property names mirror the JSON field names of the dialog.open response.
    /// </summary>
    public class SlackOpenDialogResponse
    {
        public bool ok { get; set; }
        public string error { get; set; }
        public ResponseMetadata response_metadata { get; set; }
    }

    public class ResponseMetadata
    {
        public List<string> messages { get; set; }
    }
}
