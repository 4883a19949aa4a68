// Stand-in for Microsoft.VisualStudio.Services.WebApi.Patch(.Json) (Azure DevOps client libraries): JSON patch documents.
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Services.WebApi.Patch
{
    public enum Operation
    {
        Add,
        Remove,
        Replace,
        Move,
        Copy,
        Test
    }
}

namespace Microsoft.VisualStudio.Services.WebApi.Patch.Json
{
    public class JsonPatchOperation
    {
        public Operation Operation { get; set; }
        public string Path { get; set; }
        public string From { get; set; }
        public object Value { get; set; }
    }

    public class JsonPatchDocument : List<JsonPatchOperation>
    {
    }
}
