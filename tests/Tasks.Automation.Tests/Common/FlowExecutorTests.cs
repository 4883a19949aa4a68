using System;
using System.Collections.Generic;
using System.Activities.Presentation;
using System.Activities.Presentation.Services;
using System.Activities.Statements;
using System.IO;
using Tasks.Automation.Common;
using Xunit;

namespace Tasks.Automation.Tests.Common
{
    /// <summary>
    /// Each test writes its flow into its own temp folder; Dispose clears the EnvScript variable
    /// and deletes the folder.
    /// </summary>
    public class FlowExecutorTests : IDisposable
    {
        /// <summary>
        /// Opens the ActivityBuilder with the prefixes the flows use (s:, c:, x:, sys:). WriteFlow
        /// adds the closing tag.
        /// </summary>
        private const string Header = @"<ActivityBuilder xmlns=""clr-namespace:System.Activities;assembly=System.Activities""
  xmlns:s=""clr-namespace:System.Activities.Statements;assembly=System.Activities""
  xmlns:c=""clr-namespace:Tasks.Automation.Common;assembly=Tasks.Automation.Common""
  xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:sys=""clr-namespace:System;assembly=mscorlib"">";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "flows-" + Guid.NewGuid().ToString("N"));

        public FlowExecutorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Environment variables are process-wide, so leaving EnvScript set would feed it to
            // later flows.
            Environment.SetEnvironmentVariable("EnvScript", null);
            Directory.Delete(folder, true);
        }

        private string WriteFlow(string body)
        {
            string path = Path.Combine(folder, "flow.xaml");
            File.WriteAllText(path, Header + body + "</ActivityBuilder>");
            return path;
        }

        private string Script(string text, string file)
        {
            // Builds sh arguments that echo text into a file in the folder; the file's contents
            // show that a step ran and with which value.
            return string.Format("-c \"echo {0} > {1}\"", text, Path.Combine(folder, file));
        }

        /// <summary>
        /// The executor is disposed before output/log.log, beside the flow file, is read. A
        /// non-empty instance id takes the persistence path.
        /// </summary>
        private static string Run(string flowPath, List<AppVariable> variables, Guid instance = default(Guid))
        {
            using (var executor = new FlowExecutor(flowPath))
            {
                executor.OvderrideVariables(variables);
                executor.ExecuteFlow(true, instance);
            }
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(flowPath), "output", "log.log"));
        }

        [Fact]
        public void FlowRunsWithArgumentsAndVariablesFromCsvEnvironmentAndCipher()
        {
            // Script and EnvScript default to "-c true", which writes nothing. Each file assertion
            // below therefore passes only if the CSV, environment or argument value overrode that
            // default.
            string flow = WriteFlow(@"
  <ActivityBuilder.Properties>
    <DynamicActivityProperty Name=""Command"" Type=""{x:Type InArgument(sys:String)}"" />
    <DynamicActivityProperty Name=""Loud"" Type=""{x:Type InArgument(sys:Boolean)}"" />
    <DynamicActivityProperty Name=""Times"" Type=""{x:Type InArgument(sys:Int32)}"" />
  </ActivityBuilder.Properties>
  <ActivityBuilder.Implementation>
    <s:Flowchart>
      <s:Flowchart.Variables>
        <Variable x:TypeArguments=""sys:String"" Name=""Script"" Default=""-c true"" />
        <Variable x:TypeArguments=""sys:String"" Name=""EnvScript"" Default=""-c true"" />
        <Variable x:TypeArguments=""sys:String"" Name=""Final"" />
      </s:Flowchart.Variables>
      <s:Flowchart.StartNode>
        <s:FlowStep>
          <c:RegexReplaceActivity Input=""[Command]"" RegExFindWhat=""TARGET"" ReplaceWith=""arg.txt"" RegExReplaceOutput=""[Final]"" />
          <s:FlowStep.Next>
            <s:FlowStep>
              <c:InvokeProcessActivity ExecutablePath=""/bin/sh"" Arguments=""[Script]"" />
              <s:FlowStep.Next>
                <s:FlowStep>
                  <c:InvokeProcessActivity ExecutablePath=""/bin/sh"" Arguments=""[EnvScript]"" />
                  <s:FlowStep.Next>
                    <s:FlowDecision Condition=""[Loud]"">
                      <s:FlowDecision.True>
                        <s:FlowStep>
                          <c:InvokeProcessActivity ExecutablePath=""/bin/sh"" Arguments=""[Final]"" Timeout=""[Times]"" />
                        </s:FlowStep>
                      </s:FlowDecision.True>
                    </s:FlowDecision>
                  </s:FlowStep.Next>
                </s:FlowStep>
              </s:FlowStep.Next>
            </s:FlowStep>
          </s:FlowStep.Next>
        </s:FlowStep>
      </s:Flowchart.StartNode>
    </s:Flowchart>
  </ActivityBuilder.Implementation>");
            string csv = Path.Combine(folder, "variables.csv");
            // The value contains quotes, so it is wrapped in quotes with inner quotes doubled, as
            // CSV requires.
            File.WriteAllText(csv, "VariableName,VariableType,VariableValue,Scope\nScript,string,\"" + Script("from-csv", "csv.txt").Replace("\"", "\"\"") + "\",Flowchart\n");
            // The variable of the same name picks this up from the environment; it is stored
            // encrypted and must be decrypted before sh sees it.
            Environment.SetEnvironmentVariable("EnvScript", EncryptDecryptString.Encrypt(Script("from-env", "env.txt"), "<encryption-key>"));
            var variables = VariablesHelper.ReadVariables(csv);
            // The argument is decrypted before the regex step replaces TARGET with arg.txt.
            variables.Add(new AppVariable { VariableName = "Command", VariableValue = EncryptDecryptString.Encrypt(Script("from-argument", "TARGET"), "ENCRYPTION_KEY_PLACEHOLDER") });
            variables.Add(new AppVariable { VariableName = "Loud", VariableValue = "true" });
            // Values arrive as strings and are converted to the declared Int32 or Boolean types.
            variables.Add(new AppVariable { VariableName = "Times", VariableValue = "5000" });
            // The log goes into output; the run leaves exactly one folder in output_archive, as
            // asserted below.
            Directory.CreateDirectory(Path.Combine(folder, "output"));

            string log = Run(flow, variables);

            Assert.Contains("Execution Complete!", log);
            Assert.Contains("Closed - RegexReplaceActivity", log);
            Assert.Equal("from-csv", File.ReadAllText(Path.Combine(folder, "csv.txt")).Trim());
            Assert.Equal("from-env", File.ReadAllText(Path.Combine(folder, "env.txt")).Trim());
            Assert.Equal("from-argument", File.ReadAllText(Path.Combine(folder, "arg.txt")).Trim());
            Assert.Single(Directory.GetDirectories(Path.Combine(folder, "output_archive")));
        }

        [Fact]
        public void ALoopRunsTheProcessAgainWithAnOverriddenVariableWithoutDefault()
        {
            // echo [Rooms] within a timeout, append its StdOut to rooms.txt, then once more through the loop
            string flow = WriteFlow(@"
  <ActivityBuilder.Implementation>
    <s:Flowchart>
      <s:Flowchart.Variables>
        <Variable x:TypeArguments=""sys:Int32"" Name=""Rooms"" />
        <Variable x:TypeArguments=""sys:String"" Name=""Out"" />
        <Variable x:TypeArguments=""sys:String"" Name=""Append"" />
        <Variable x:TypeArguments=""sys:String"" Name=""Again"" Default=""True"" />
      </s:Flowchart.Variables>
      <s:Flowchart.StartNode>
        <s:FlowStep x:Name=""Echo"">
          <c:InvokeProcessActivity ExecutablePath=""/bin/echo"" Arguments=""[Rooms]"" Timeout=""5000"" StdOut=""[Out]"" />
          <s:FlowStep.Next>
            <s:FlowStep>
              <c:RegexReplaceActivity Input=""[Out]"" RegExFindWhat=""^.*$"" ReplaceWith=""" + Script("rooms $0", "rooms.txt").Replace(">", ">>").Replace("\"", "&quot;") + @""" RegExReplaceOutput=""[Append]"" />
              <s:FlowStep.Next>
                <s:FlowStep>
                  <c:InvokeProcessActivity ExecutablePath=""/bin/sh"" Arguments=""[Append]"" />
                  <s:FlowStep.Next>
                    <s:FlowDecision Condition=""[Again]"">
                      <s:FlowDecision.True>
                        <s:FlowStep>
                          <c:RegexReplaceActivity Input=""False"" RegExFindWhat=""x"" ReplaceWith=""x"" RegExReplaceOutput=""[Again]"" />
                          <s:FlowStep.Next><x:Reference>Echo</x:Reference></s:FlowStep.Next>
                        </s:FlowStep>
                      </s:FlowDecision.True>
                    </s:FlowDecision>
                  </s:FlowStep.Next>
                </s:FlowStep>
              </s:FlowStep.Next>
            </s:FlowStep>
          </s:FlowStep.Next>
        </s:FlowStep>
      </s:Flowchart.StartNode>
    </s:Flowchart>
  </ActivityBuilder.Implementation>");

            // Rooms has no Default, yet the override must still apply. Again starts as "True", and
            // the regex with no match copies "False" into it, so the loop body runs exactly twice.
            string log = Run(flow, new List<AppVariable> { new AppVariable { VariableName = "Rooms", VariableValue = "9" } });

            Assert.Contains("Execution Complete!", log);
            // Each pass replaces the whole StdOut "9" with an append command, so two identical
            // lines are expected.
            Assert.Equal("rooms 9\nrooms 9\n", File.ReadAllText(Path.Combine(folder, "rooms.txt")));
        }

        [Fact]
        public void AFalseDecisionAndABadArgumentValue()
        {
            string flow = WriteFlow(@"
  <ActivityBuilder.Properties>
    <DynamicActivityProperty Name=""Loud"" Type=""{x:Type InArgument(sys:Boolean)}"" />
    <DynamicActivityProperty Name=""Times"" Type=""{x:Type InArgument(sys:Int32)}"" />
  </ActivityBuilder.Properties>
  <ActivityBuilder.Implementation>
    <s:Flowchart xmlns:rc=""clr-namespace:System.Runtime.Caching;assembly=System.Runtime.Caching"">
      <s:Flowchart.Variables>
        <Variable x:TypeArguments=""rc:MemoryCache"" Name=""Cache"" />
      </s:Flowchart.Variables>
      <s:Flowchart.StartNode>
        <s:FlowDecision Condition=""[Loud]"">
          <s:FlowDecision.True>
            <s:FlowStep><c:InvokeProcessActivity ExecutablePath=""/bin/touch"" Arguments=""" + Path.Combine(folder, "loud.txt") + @""" /></s:FlowStep>
          </s:FlowDecision.True>
        </s:FlowDecision>
      </s:Flowchart.StartNode>
    </s:Flowchart>
  </ActivityBuilder.Implementation>");

            // An override for an unknown name is ignored, and Loud false skips the touch step.
            string log = Run(flow, new List<AppVariable> { new AppVariable { VariableName = "Loud", VariableValue = "false" }, new AppVariable { VariableName = "Unknown", VariableValue = "1" } });
            Assert.Contains("Execution Complete!", log);
            Assert.False(File.Exists(Path.Combine(folder, "loud.txt")));

            // "many" cannot become Int32, so the run logs the error and never completes.
            log = Run(flow, new List<AppVariable> { new AppVariable { VariableName = "Times", VariableValue = "many" } });
            Assert.Contains("Invalid value many specified for argument: Times", log);
            Assert.DoesNotContain("Execution Complete!", log);
        }

        [Fact]
        public void AFaultingActivityFaultsTheRun()
        {
            // "(unclosed" is not a valid pattern, so the activity faults at run time.
            string flow = WriteFlow(@"
  <ActivityBuilder.Implementation>
    <s:Flowchart>
      <s:Flowchart.StartNode>
        <s:FlowStep><c:RegexReplaceActivity Input=""text"" RegExFindWhat=""(unclosed"" ReplaceWith=""x"" /></s:FlowStep>
      </s:Flowchart.StartNode>
    </s:Flowchart>
  </ActivityBuilder.Implementation>");

            string log = Run(flow, new List<AppVariable>());

            Assert.Contains("Faulted - RegexReplaceActivity", log);
            Assert.Contains("Execution Faulted!", log);
            // The log carries the exception message, which names the pattern.
            Assert.Contains("unclosed", log);

            // the Executor's -pid= path with the PersistenceDBDetails setting: no SQL Server here, and it says so
            ExecutionProperty.PersistenceDBDetails = "Server=.;Initial Catalog=PStore";
            try
            {
                log = Run(flow, new List<AppVariable>(), Guid.NewGuid());
            }
            finally
            {
                ExecutionProperty.PersistenceDBDetails = null;
            }
            Assert.Contains("SQL Server persistence cannot be had here", log);
        }

        [Fact]
        public void AMissingFlowFileReachesTheCallerOfGetActivity()
        {
            // GetActivity lets the FileNotFoundException through unwrapped.
            Assert.Throws<FileNotFoundException>(() => new ActivityHelper().GetActivity(Path.Combine(folder, "missing.xaml")));
        }

        [Fact]
        public void ANodeAddedAfterADecisionWithItsTrueBranchSetBecomesItsFalseBranch()
        {
            // The decision has only its True branch set, leaving False free.
            var designer = new WorkflowDesigner { Text = @"<s:Flowchart xmlns:s=""clr-namespace:System.Activities.Statements;assembly=System.Activities"">
  <s:FlowDecision><s:FlowDecision.True><s:FlowStep /></s:FlowDecision.True></s:FlowDecision>
</s:Flowchart>" };
            designer.Load();
            // Reaches the flowchart's first node through the designer's model root.
            var decision = (FlowDecision)((Flowchart)designer.Context.Services.GetService<ModelService>().Root.GetCurrentValue()).Nodes[0];
            var step = new FlowStep();

            VariablesHelper.AddNodeToChart(designer, step);

            Assert.Same(step, decision.False);
            Assert.NotSame(step, decision.True);
        }
    }
}
