using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Activities;
using System.Activities.Persistence;
using System.Activities.Presentation.Services;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.DurableInstancing;
using System.Text;
using System.Threading;
using System.Xaml;

namespace Tasks.Automation.Common
{
    using System.Activities;
    using System.Activities.DurableInstancing;
    using System.Activities.Tracking;
    using System.Activities.XamlIntegration;
    using System.Activities.Presentation;
    using System.ServiceModel;
    using System.ServiceModel.Activities;
    using System.Runtime.Versioning;

    /// <summary>
    /// FlowExecutor can be used as a utility in 3rd party applications to execute xaml files.
    /// To execute any xaml, you must provide the full path to the xaml file.
    /// Execution can be synchronous or asynchronous - default is asynchronous
    /// Also override default settings using Properties.
    /// </summary>
    public class FlowExecutor : IDisposable
    {
        /// <summary>
        /// Set by ExecuteFlow. When true, ExecuteFlowAsync blocks until the run completes or
        /// aborts.
        /// </summary>
        private bool IsCmdMode = false;

        /// <summary>
        /// Full path to the xaml file
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Optionally specify log path
        /// </summary>
        public string LogDir { get; set; }

        /// <summary>
        /// Input variables
        /// </summary>
        public Dictionary<string, object> Inputs { get; set; }

        /// <summary>
        /// Variables from CSV
        /// </summary>
        public List<AppVariable> OverrideVariables { get; set; }

        /// <summary>
        /// Resumes the flow if the flowchart had a bookmark. Set the GUID property with the flow guid
        /// </summary>
        public Guid PersistedFlowID { get; set; }

        private string VariablesCsvFilePath { get; set; }

        public void SetVariables(string csvPath)
        {
            this.VariablesCsvFilePath = csvPath;
        }

        public static string FlowDirectory { get; set; }

        /// <summary>
        /// Copies the variables into Inputs, replacing any earlier Inputs. A null or empty list
        /// leaves Inputs unchanged. A repeated VariableName throws from Dictionary.Add.
        /// </summary>
        public void OvderrideVariables(List<AppVariable> variables)
        {
            this.OverrideVariables = variables;
            if (this.OverrideVariables != null && this.OverrideVariables.Count > 0)
            {
                this.Inputs = new Dictionary<string, object>();
                foreach (AppVariable variable in this.OverrideVariables)
                {
                    this.Inputs.Add(variable.VariableName, variable.VariableValue);
                }
            }
        }

        /// <summary>
        /// Initialize the flow executor with full path to xaml file
        /// </summary>
        /// <param name="filePath"></param>
        public FlowExecutor(string filePath, string logDir = "")
        {
            this.FilePath = filePath;
            this.LogDir = logDir;
            // Static, so the most recently constructed executor decides where
            // CurrentDomain_AssemblyResolve looks for assemblies.
            FlowExecutor.FlowDirectory = new System.IO.FileInfo(this.FilePath).Directory.FullName;
            this.OverrideVariables = new List<AppVariable>();

            string flowBaseFolder = new System.IO.FileInfo(this.FilePath).Directory.FullName;
            string logDirFullName = this.LogDir;
            // Only the default "output" folder is archived; an explicit LogDir is used as it is.
            if (String.IsNullOrEmpty(logDirFullName))
            {
                logDirFullName = System.IO.Path.Combine(flowBaseFolder, "output");
                if (System.IO.Directory.Exists(System.IO.Path.Combine(flowBaseFolder, "output")))
                {
                    // The archived folder is named "output_" plus the old folder's creation time
                    // in yyyy_MM_dd_HH_mm_ss_fff form, and moved under "output_archive".
                    string directoryTimestamp = new System.IO.DirectoryInfo(System.IO.Path.Combine(flowBaseFolder, "output")).CreationTime.ToString("yyyy_MM_dd_HH_mm_ss_fff");

                    if (!System.IO.Directory.Exists(System.IO.Path.Combine(flowBaseFolder, "output_archive")))
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(flowBaseFolder, "output_archive"));
                    }
                    System.IO.Directory.Move(logDirFullName, System.IO.Path.Combine(flowBaseFolder, "output_archive", "output_" + directoryTimestamp));
                }
            }
            if (!System.IO.Directory.Exists(logDirFullName))
            {
                System.IO.Directory.CreateDirectory(logDirFullName);
            }
            // Points the shared working directory at this run's log folder.
            AppiumHelper.WORKING_DIRECTORY = logDirFullName;
            Logger.SetLogFile(System.IO.Path.Combine(logDirFullName, "log.log"));
        }

        /// <summary>
        /// Set by RunCompleted and RunAborted. It is waited on only in command mode.
        /// </summary>
        AutoResetEvent syncEvent = new AutoResetEvent(false);

        /// <summary>
        /// Execute the flow
        /// </summary>
        public void ExecuteFlow(bool isCmdMode = false, Guid instanceGuid = new Guid())
        {
            this.IsCmdMode = isCmdMode;
            // Outside command mode the flow runs on a new STA thread, because the designer it uses
            // needs STA, and this call returns at once.
            if (!isCmdMode)
            {
                System.Threading.Thread executeFlowInTargetApartmentThread = null;

                if (IsServiceVirtualizationMode == true)
                {
                    executeFlowInTargetApartmentThread = new Thread(new ParameterizedThreadStart(ExecuteFlowAndHostWorkflowService));
                }
                else
                {
                    executeFlowInTargetApartmentThread = new Thread(delegate () { ExecuteFlowAsync(FilePath, Inputs, instanceGuid); });
                }

                executeFlowInTargetApartmentThread.SetApartmentState(ApartmentState.STA);
                executeFlowInTargetApartmentThread.Start();
            }
            else
            {
                // In command mode the flow runs on the calling thread, which must itself be STA
                // for the designer to load.
                if (IsServiceVirtualizationMode == true)
                {
                    ExecuteFlowAndHostWorkflowService(this.FilePath);
                }
                else
                {
                    this.ExecuteFlowAsync(this.FilePath, this.Inputs, instanceGuid);
                }
            }
        }

        /// <summary>
        /// Closes and forgets the host on that URL. An unknown URL does nothing.
        /// </summary>
        public static void StopInstance(string url)
        {
            lock (LockObject)
            {
                if (CurrentHosts != null && CurrentHosts.ContainsKey(url))
                {
                    CurrentHosts[url].Close();
                    CurrentHosts.Remove(url);
                }
            }
        }

        public String URL { get; set; }

        public bool IsServiceVirtualizationMode { get; set; }

        /// <summary>
        /// Executes the flow and registers to the specified URL for HTTP requests. If the URL isn't specified, registration is done to http://localhost:7777/
        /// </summary>
        /// <param name="filePath"></param>
        private void ExecuteFlowAndHostWorkflowService(Object filePath)
        {
            if (CurrentHosts == null)
            {
                CurrentHosts = new Dictionary<string, WorkflowServiceHost>();
            }

            WorkflowDesigner localWD = new WorkflowDesigner();
            SetNetFx45ForExtendedProperties(localWD);
            localWD.Context.Services.GetService<DesignerConfigurationService>().LoadingFromUntrustedSourceEnabled = true;
            localWD.Load(filePath.ToString());
            ASCIIEncoding encoding = new ASCIIEncoding();
            // Flush writes the loaded model into Text before it is read.
            localWD.Flush();
            string textAreaContent = localWD.Text;
            using (MemoryStream stream = new MemoryStream(encoding.GetBytes(textAreaContent)))
            {
                Activity flow = ActivityXamlServices.Load(new StringReader(textAreaContent));

                if (String.IsNullOrEmpty(URL))
                {
                    URL = "http://localhost:7777/";
                }

                WorkflowServiceHost host = new WorkflowServiceHost(flow, new Uri(URL));
                host.Open();
                lock (LockObject)
                {
                    // A URL can be registered only once. StopInstance removes it so that it can be
                    // hosted again.
                    CurrentHosts.Add(URL, host);
                }
            }
        }

        private Activity GetActivityFromFilePath(string filePath)
        {
            WorkflowDesigner localWD = new WorkflowDesigner();
            SetNetFx45ForExtendedProperties(localWD);
            localWD.Context.Services.GetService<DesignerConfigurationService>().LoadingFromUntrustedSourceEnabled = true;
            localWD.Load(filePath.ToString());
            ASCIIEncoding encoding = new ASCIIEncoding();
            localWD.Flush();
            string textAreaContent = localWD.Text;
            using (MemoryStream stream = new MemoryStream(encoding.GetBytes(textAreaContent)))
            {
                return ActivityXamlServices.Load(new StringReader(textAreaContent));
            }
        }

        /// <summary>
        /// Executes flow on a background Thread
        /// </summary>
        /// <param name="filePath"></param>
        private void ExecuteFlowAsync(Object filePath, Dictionary<string, object> inputs = null, Guid instanceGuid = new Guid())
        {
            // Set before anything else and cleared on completion, abort or a caught error.
            FlowExecutor.IsWorkflowExecuting = true;
            try
            {
                WorkflowDesigner localWD = new WorkflowDesigner();
                SetNetFx45ForExtendedProperties(localWD);
                localWD.Context.Services.GetService<DesignerConfigurationService>().LoadingFromUntrustedSourceEnabled = true;

                if (localWD != null)
                {
                    // A missing file leaves the designer without a loaded flow.
                    if (System.IO.File.Exists(filePath.ToString()))
                    {
                        localWD.Load(filePath.ToString());
                    }
                }
                else
                {
                    Logger.LogMessage("Local WD is null", LoggingMode.Debug);
                }

                ActivityBuilder wfBuilder = localWD.Context.Services.GetService<ModelService>().Root.GetCurrentValue() as ActivityBuilder;
                Flowchart currentFlow = null;
                if (wfBuilder != null)
                {
                    currentFlow = wfBuilder.Implementation as Flowchart;
                }

                ASCIIEncoding encoding = new ASCIIEncoding();
                localWD.Flush();

                Activity workflow = ActivityXamlServices.Load(new StringReader(localWD.Text));

                Flowchart fc = null;

                // Variables from the CSV file take precedence over OverrideVariables. Environment
                // values are applied after either, and the encrypted-variable update is applied
                // last.
                if (!string.IsNullOrEmpty(this.VariablesCsvFilePath) && System.IO.File.Exists(this.VariablesCsvFilePath))
                {
                    List<AppVariable> lst = VariablesHelper.ReadVariables(this.VariablesCsvFilePath);
                    VariablesHelper.SetVariables(currentFlow, lst);
                }
                else if (this.OverrideVariables.Count > 0)
                {
                    VariablesHelper.SetVariables(currentFlow, this.OverrideVariables);
                }



                VariablesHelper.SetVariablesFromEnvironment(currentFlow);
                fc = VariablesHelper.UpdateFlowEncryptedVariablesForRun(currentFlow);
                // The edited builder is saved to XAML and reloaded, replacing the workflow loaded
                // earlier, so the variable changes reach the run.
                wfBuilder.Implementation = fc;

                StringBuilder sb = new StringBuilder();
                StringWriter sw = new System.IO.StringWriter(sb);
                XamlXmlWriter writer = new XamlXmlWriter(sw, new XamlSchemaContext());
                XamlServices.Save(ActivityXamlServices.CreateBuilderWriter(writer), wfBuilder);
                workflow = ActivityXamlServices.Load(new StringReader(sb.ToString()));

                try
                {
                    // Tracks all custom records, instance Started and Completed, and every
                    // activity state with all variables.
                    VisualTrackingParticipant vtp = new VisualTrackingParticipant
                    {
                        TrackingProfile = new TrackingProfile
                        {
                            Name = "TA Profile",
                            Queries =
                                    {
                                        new CustomTrackingQuery
                                        {
                                            Name = "*",
                                            ActivityName = "*"
                                        },
                                        new WorkflowInstanceQuery
                                        {
                                            States = {"Started","Completed" }
                                        },
                                        new ActivityStateQuery
                                        {
                                            ActivityName = "*",
                                            States = { "*" },
                                            Variables = {"*" }
                                        }
                                    }
                        }
                    };

                    vtp.ActivityIdToWorkflowElementMap = new Dictionary<string, Activity>();
                    // This handler is needed. TrackingEventArgs, which writes the activity-state
                    // log lines, is only built when the event has a subscriber.
                    vtp.TrackingRecordReceived += (trackingParticpant, trackingEventArgs) =>
                    {

                    };

                    // Static, so it always refers to the most recently started instance.
                    wfApp = null;
                    string con = ExecutionProperty.PersistenceDBDetails;
                    SqlWorkflowInstanceStore store = new SqlWorkflowInstanceStore(con);

                    // A non-empty guid loads that persisted instance from the store, and inputs
                    // are not used.
                    if (instanceGuid != Guid.Empty)
                    {
                        wfApp = new WorkflowApplication(workflow);

                        wfApp.Extensions.Add(vtp);
                        if (!string.IsNullOrEmpty(con))
                        {
                            wfApp.InstanceStore = store;
                        }
                        // Hooked only around Load, so types in the persisted state can be resolved
                        // from the flow's folder.
                        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                        wfApp.Load(instanceGuid);

                        AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;

                    }
                    else
                    {
                        if (inputs == null || inputs.Count == 0)
                        {
                            wfApp = new WorkflowApplication(workflow);
                        }
                        else
                        {
                            // Keeps only inputs that match arguments of the workflow, converted to
                            // their argument types.
                            inputs = this.ManageInputs(workflow, inputs);
                            wfApp = new WorkflowApplication(workflow, inputs);

                        }

                        // New instances unload whenever they become persistable idle. A loaded
                        // instance keeps the default behavior.
                        wfApp.PersistableIdle = (e) => { return PersistableIdleAction.Unload; };

                        wfApp.Extensions.Add(vtp);

                        if (!string.IsNullOrEmpty(con))
                        {
                            wfApp.InstanceStore = store;
                        }
                    }
                    // Both handlers are attached before Run, so the end of any run signals
                    // syncEvent.
                    wfApp.Completed += RunCompleted;
                    wfApp.Aborted += RunAborted;

                    Logger.LogMessage(String.Format("Running workflow with instance id: {0}", wfApp.Id.ToString()), LoggingMode.Debug);
                    ExecutionProperty.ExecutionID = wfApp.Id.ToString();
                    // Exposes the instance id to this process and to processes it starts.
                    Environment.SetEnvironmentVariable("JobInstanceID", wfApp.Id.ToString());
                    FlowExecutor.IsWorkflowExecuting = true;
                    wfApp.Run();

                    if (IsCmdMode)
                    {
                        // Blocks until RunCompleted or RunAborted signals.
                        syncEvent.WaitOne();
                    }
                    else
                    {
                        FlowExecutor.IsWorkflowExecuting = false;
                    }

                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                Logger.LogMessage("Error occured while executing workflow", LoggingMode.Debug);
                Logger.LogMessage(ex.Message, LoggingMode.Debug);
                Logger.LogMessage(ObjectDumper.ObjectDumper.Write(ex), LoggingMode.Debug);
                if (ex.InnerException != null)
                {
                    Logger.LogMessage(ex.InnerException.Message, LoggingMode.Debug);
                }
                Logger.Close();

                FlowExecutor.IsWorkflowExecuting = false;
            }
        }
        /// <summary>
        /// Converts inputs to the types of the workflow's InArguments. Only a DynamicActivity is
        /// read; any other activity gives an empty result. Keys without a matching argument are
        /// dropped, as are argument types other than string, int, bool, long and DateTime.
        /// </summary>
        private Dictionary<string, object> ManageInputs(Activity activity, Dictionary<string, object> inputs)
        {

            Dictionary<string, object> retInputs = new Dictionary<string, object>();

            System.Activities.DynamicActivity a = activity as System.Activities.DynamicActivity;

            if (a != null)
            {
                foreach (System.Activities.DynamicActivityProperty prop in a.Properties)
                {
                    if (inputs.ContainsKey(prop.Name))
                    {
                        string value = inputs[prop.Name].ToString();

                        if (prop.Type.Name == "InArgument`1")
                        {
                            if (prop.Type.GenericTypeArguments[0] == typeof(string))
                            {
                                try
                                {
                                    // Encrypted and plain strings are both accepted. When
                                    // decryption fails, the text is passed on unchanged.
                                    value = EncryptDecryptString.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
                                }
                                catch (Exception ex)
                                {
                                }
                                retInputs.Add(prop.Name, value);
                            }
                            else if (prop.Type.GenericTypeArguments[0] == typeof(int))
                            {
                                int intValue;
                                if (int.TryParse(value, out intValue))
                                {
                                    retInputs.Add(prop.Name, intValue);
                                }
                                else
                                {
                                    Logger.LogMessage(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value), LoggingMode.Debug);
                                    // Numbers and flags that fail to parse stop the run, rather
                                    // than being dropped.
                                    throw new Exception(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value));
                                }
                            }
                            else if (prop.Type.GenericTypeArguments[0] == typeof(bool))
                            {
                                bool boolValue;
                                if (bool.TryParse(value, out boolValue))
                                {
                                    retInputs.Add(prop.Name, boolValue);
                                }
                                else
                                {
                                    Logger.LogMessage(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value), LoggingMode.Debug);
                                    throw new Exception(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value));
                                }
                            }
                            else if (prop.Type.GenericTypeArguments[0] == typeof(long))
                            {
                                long longValue;
                                if (long.TryParse(value, out longValue))
                                {
                                    retInputs.Add(prop.Name, longValue);
                                }
                                else
                                {
                                    Logger.LogMessage(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value), LoggingMode.Debug);
                                    throw new Exception(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value));
                                }
                            }
                            else if (prop.Type.GenericTypeArguments[0] == typeof(DateTime))
                            {
                                DateTime dateTimeValue;
                                // The exact format is required, including milliseconds, parsed
                                // with the invariant culture.
                                if (DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTimeValue))
                                {
                                    retInputs.Add(prop.Name, dateTimeValue);
                                }
                                else
                                {
                                    Logger.LogMessage(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value), LoggingMode.Debug);
                                    throw new Exception(String.Format("Invalid value {1} specified for argument: {0}", prop.Name, value));
                                }
                            }
                        }
                    }
                }
            }
            return retInputs;
        }

        System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs e)
        {
            // Keeps only the simple name. For example, "MyLib, Culture=neutral" becomes "MyLib",
            // loaded from MyLib.dll in FlowDirectory.
            int commaIndex = e.Name.IndexOf(",");
            string name = commaIndex >= 0 ? e.Name.Substring(0, commaIndex) : e.Name;
            try
            {
                return Assembly.LoadFile(Path.Combine(FlowDirectory, name + ".dll"));
            }
            catch (Exception ex)
            {
                Logger.LogMessage(String.Format("Error occured while loading assembly: {0}", name), LoggingMode.Debug);
                Logger.LogMessage(ex.Message, LoggingMode.Debug);
                if (ex.InnerException != null)
                {
                    Logger.LogMessage(ex.InnerException.Message, LoggingMode.Debug);
                }
            }
            // Returning null lets the runtime report the assembly as not found.
            return null;
        }

        /// <summary>
        /// Static, so these are shared by every executor in the process. LockObject guards adds to
        /// and removes from CurrentHosts.
        /// </summary>
        public static Dictionary<string, WorkflowServiceHost> CurrentHosts = null;
        public static bool IsWorkflowExecuting = false;
        public static WorkflowApplication wfApp = null;

        /// <summary>
        /// Also releases the command-mode wait, so an aborted run does not block the caller
        /// forever.
        /// </summary>
        private void RunAborted(WorkflowApplicationAbortedEventArgs obj)
        {
            Logger.LogMessage("Execution Aborted!" + Environment.NewLine + obj.Reason, LoggingMode.Debug);
            FlowExecutor.IsWorkflowExecuting = false;
            Logger.Flush();
            syncEvent.Set();
        }

        private void RunCompleted(WorkflowApplicationCompletedEventArgs obj)
        {
            if (obj.CompletionState == ActivityInstanceState.Canceled)
            {
                Logger.LogMessage("Execution Cancelled!", LoggingMode.Debug);
            }
            else if (obj.CompletionState == ActivityInstanceState.Closed)
            {
                Logger.LogMessage("Execution Complete!", LoggingMode.Debug);
            }
            else if (obj.CompletionState == ActivityInstanceState.Faulted)
            {
                Logger.LogMessage("Execution Faulted!", LoggingMode.Debug);
                if (obj.TerminationException != null)
                {
                    Logger.LogMessage(obj.TerminationException.Message, LoggingMode.Debug);
                    if (obj.TerminationException.InnerException != null)
                    {
                        Logger.LogMessage(obj.TerminationException.InnerException.Message, LoggingMode.Debug);
                    }
                }
            }
            // Runs for every completion state, including ones that log nothing.
            FlowExecutor.IsWorkflowExecuting = false;
            Logger.Flush();
            syncEvent.Set();
        }

        /// <summary>
        /// Resumes the flow if the flowchart had a bookmark. Set the GUID property with the flow guid
        /// </summary>
        public void ResumeFlow()
        {
            Thread executeFlowInTargetApartmentThread =
                 new Thread(delegate () { ResumeFlowAsync(PersistedFlowID, FilePath, Inputs); });
            executeFlowInTargetApartmentThread.SetApartmentState(ApartmentState.STA);
            executeFlowInTargetApartmentThread.Start();
        }

        /// <summary>
        /// Resumes the flowchart by activating the bookmark, if the flowchart had a bookmark
        /// </summary>
        /// <param name="workflowInstanceId"></param>
        /// <param name="filePath"></param>
        /// <param name="inputs"></param>
        private void ResumeFlowAsync(Guid workflowInstanceId, String filePath, Dictionary<string, object> inputs)
        {
            try
            {
                SqlWorkflowInstanceStore store = new SqlWorkflowInstanceStore(ExecutionProperty.PersistenceDBDetails);
                // The definition identity is read from the store, so the reloaded flow must match
                // the one that was persisted.
                System.Activities.WorkflowApplicationInstance inst = System.Activities.WorkflowApplication.GetInstance(workflowInstanceId, store);
                var workflow = GetActivityFromFilePath(filePath);
                WorkflowApplication wf = new WorkflowApplication(workflow, inst.DefinitionIdentity);
                wf.Load(inst);
                // Only a bookmark named "Bookmark1" is resumed, with inputs as its value.
                wf.ResumeBookmark("Bookmark1", inputs);

            }
            catch (Exception ex)
            {
                // Errors are logged and the logger is closed, but not rethrown.
                Logger.LogMessage(ex.Message, LoggingMode.Debug);
                Logger.Close();
            }
        }

        /// <summary>
        /// Executes a flow file with support for persistence
        /// </summary>
        /// <param name="root"></param>
        private void ExecuteWorkflowWithPersistenceSupport(System.Activities.Activity root, Dictionary<string, object> inputs = null)
        {
            SqlWorkflowInstanceStore store = new SqlWorkflowInstanceStore(ExecutionProperty.PersistenceDBDetails);


            AutoResetEvent syncEvent = new AutoResetEvent(false);

            WorkflowApplication wfApp = null;
            if (inputs == null || inputs.Count == 0)
            {
                wfApp = new WorkflowApplication(root);
            }
            else
            {
                wfApp = new WorkflowApplication(root, inputs);
            }
            wfApp.InstanceStore = store;

            wfApp.Completed = (e) => {
                syncEvent.Set();
            };

            wfApp.Idle = (e) =>
            {
                Console.WriteLine("Workflow {0} Idle.", e.InstanceId);
            };

            wfApp.PersistableIdle = (e) =>
            {
                Logger.LogMessage("Persist and unload workflow", LoggingMode.Debug);
                return System.Activities.PersistableIdleAction.Unload;

            };
            wfApp.Run();

            // Returns only after Completed has signaled.
            syncEvent.WaitOne();
        }

        private void SetNetFx45ForExtendedProperties(WorkflowDesigner flow)
        {
            flow.Context.Services.GetService<DesignerConfigurationService>().TargetFrameworkName = new FrameworkName(".NETFramework", new Version(4, 5));
        }

        private static object LockObject = new object();

        public void Dispose()
        {
            Logger.Close();
        }
    }

    /// <summary>
    /// Post runs the callback inline on the posting thread instead of queueing it.
    /// </summary>
    class SynchronousSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            d(state);
        }
    }

    /// <summary>
    /// Defines extension that will be attached to all workflow instances
    /// Can be changed to sample only specific activities or their combination
    /// </summary>
    public class VisualTrackingParticipant : TrackingParticipant
    {
        /// <summary>
        /// Event that is raised when tracking record is received
        /// </summary>
        public event EventHandler<TrackingEventArgs> TrackingRecordReceived;

        /// <summary>
        /// Maps instance identifier to its respective WF element
        /// </summary>
        public Dictionary<string, Activity> ActivityIdToWorkflowElementMap { get; set; }

        #region TrackingParticipant Implementation

        /// <summary>
        /// Forwards every record synchronously on the thread that tracks it.
        /// </summary>
        protected override void Track(TrackingRecord record, TimeSpan timeout)
        {
            OnTrackingRecordReceived(record, timeout);
        }

        protected void OnTrackingRecordReceived(TrackingRecord record, TimeSpan timeout)
        {
            if (this.TrackingRecordReceived != null)
            {
                TrackingRecordReceived(this, new TrackingEventArgs(record, timeout, null));
            }
        }
        #endregion
    }

    public class TrackingEventArgs : EventArgs
    {
        public TrackingRecord Record { get; set; }

        public TimeSpan Timeout { get; set; }

        public Activity Activity { get; set; }

        public TrackingEventArgs(TrackingRecord trackingRecord, TimeSpan timeout, Activity activity)
        {
            this.Record = trackingRecord;
            this.Timeout = timeout;
            this.Activity = activity;
            // Only activity state records are logged, as time, state and activity name.
            if (trackingRecord is ActivityStateRecord)
            {
                Logger.LogMessage(String.Format("{2} - {1} - {0}", (((trackingRecord as ActivityStateRecord).Activity.Name)), (trackingRecord as ActivityStateRecord).State, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), LoggingMode.Debug);
            }
        }
    }
}
