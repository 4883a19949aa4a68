// Stand-in for the test step helpers of Microsoft.TeamFoundation.TestManagement.WebApi (Azure DevOps client libraries):
// a test case's steps, saved as the Microsoft.VSTS.TCM.Steps field of its work item.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualStudio.Services.WebApi.Patch;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;

namespace Microsoft.TeamFoundation.TestManagement.WebApi
{
    public class ParameterizedString
    {
        private readonly string text;

        public ParameterizedString(string text)
        {
            this.text = text;
        }

        public static implicit operator ParameterizedString(string text)
        {
            return new ParameterizedString(text);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public interface ITestStep
    {
        ParameterizedString Title { get; set; }
        ParameterizedString ExpectedResult { get; set; }
        string Description { get; set; }
    }

    public interface ITestBase
    {
        List<ITestStep> Actions { get; }
        ITestStep CreateTestStep();
        JsonPatchDocument SaveActions(JsonPatchDocument json);
    }

    public class TestBaseHelper
    {
        public ITestBase Create()
        {
            return new TestBase();
        }

        private class TestStep : ITestStep
        {
            public ParameterizedString Title { get; set; }
            public ParameterizedString ExpectedResult { get; set; }
            public string Description { get; set; }
        }

        private class TestBase : ITestBase
        {
            public List<ITestStep> Actions { get; } = new List<ITestStep>();

            public ITestStep CreateTestStep()
            {
                return new TestStep();
            }

            /// <summary>Adds the steps as XML in the steps field.</summary>
            public JsonPatchDocument SaveActions(JsonPatchDocument json)
            {
                var steps = new XElement("steps", new XAttribute("id", 0), new XAttribute("last", Actions.Count),
                    Actions.Select((step, i) => new XElement("step", new XAttribute("id", i + 1),
                        new XAttribute("type", string.IsNullOrEmpty(step.ExpectedResult?.ToString()) ? "ActionStep" : "ValidateStep"),
                        new XElement("parameterizedString", new XAttribute("isformatted", "true"), step.Title?.ToString()),
                        new XElement("parameterizedString", new XAttribute("isformatted", "true"), step.ExpectedResult?.ToString()),
                        new XElement("description", step.Description))));
                json.Add(new JsonPatchOperation { Operation = Operation.Add, Path = "/fields/Microsoft.VSTS.TCM.Steps", Value = steps.ToString(SaveOptions.DisableFormatting) });
                return json;
            }
        }
    }
}
