using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Tasks.Automation.BackendManagement;
using Xunit;
using Version = Tasks.Automation.BackendManagement.Version;

namespace Tasks.Automation.Tests.BackendManagement
{
    public class EntitiesTests
    {
        [Fact]
        public void StoresProjectWithVersionFlowAndVariablesAndReadsThemBack()
        {
            // A unique file per run, deleted in the finally block.
            string db = Path.Combine(Path.GetTempPath(), "BackEndManagement-" + Guid.NewGuid().ToString("N") + ".db");
            // The schema comes from the .edmx.sql script, run on a plain connection before any
            // context opens the file.
            using (var connection = new SQLiteConnection("data source=" + db))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackEndManagementModel.edmx.sql"));
                    command.ExecuteNonQuery();
                }
            }
            // Entity connection string: the model's metadata resources, the EF6 provider, and the
            // inner SQLite connection string in quotes.
            string entities = "metadata=res://*/BackEndManagementModel.csdl|res://*/BackEndManagementModel.ssdl|res://*/BackEndManagementModel.msl;"
                + "provider=System.Data.SQLite.EF6;provider connection string=\"data source=" + db + "\"";
            var created = new DateTime(2024, 5, 1, 10, 30, 0);
            try
            {
                using (var context = new Entities(entities))
                {
                    var flow = new Flow { FlowName = "Invoice", FlowXaml = "<Flowchart />", CreatedDate = created };
                    flow.FlowVariables.Add(new FlowVariable { VariableName = "Customer", VariableType = "System.String", VariableDefaultValue = "ACME" });
                    flow.FlowVariables.Add(new FlowVariable { VariableName = "Amount", VariableType = "System.Decimal", VariableDefaultValue = "12.5" });
                    var version = new Version { VersionName = "1.0" };
                    version.Flows.Add(flow);
                    var project = new Project { ProjectName = "Billing" };
                    project.Versions.Add(version);
                    context.Projects.Add(project);
                    // A single SaveChanges stores the whole graph of project, version, flow and
                    // variables.
                    context.SaveChanges();
                }
                // A second context makes the values come from the file, not from objects the first
                // context tracked.
                using (var context = new Entities(entities))
                {
                    Flow flow = context.Projects.Single(p => p.ProjectName == "Billing").Versions.Single(v => v.VersionName == "1.0").Flows.Single();
                    Assert.Equal(new object[] { "Invoice", "<Flowchart />", created }, new object[] { flow.FlowName, flow.FlowXaml, flow.CreatedDate });
                    // The variables are sorted, since the order in which they are read back is not
                    // relied on.
                    Assert.Equal(new[] { "Amount:System.Decimal=12.5", "Customer:System.String=ACME" },
                        flow.FlowVariables.Select(v => v.VariableName + ":" + v.VariableType + "=" + v.VariableDefaultValue).OrderBy(s => s));
                    // Each variable's FlowID must match the id the database gave the flow.
                    Assert.All(flow.FlowVariables, v => Assert.Equal(flow.FlowId, v.FlowID));
                }
            }
            finally
            {
                File.Delete(db);
            }
        }
    }
}
