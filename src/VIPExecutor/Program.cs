using System;
using MargieBot;
using System.Collections.Generic;
using System.Linq;
using Tasks.Automation.Common;
using System.Reflection;
using System.IO;
using NDesk.Options;
using Tasks.Automation.Common.Licensing;

namespace Tasks.Automation.Executor
{
    /// <summary>
    /// Console runner: checks the license, reads the options, loads the flow's assemblies and runs
    /// the flow.
    /// </summary>
    class Program
    {
        private static void LoadExternalAssemblies(string directoryPath = "")
        {
            ProjectSettingHelper.LoadProjectSettings();
            List<Assembly> existingAssemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            if (string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = StaticVariables.ExternalEntityAssemblies;
            }

            foreach (var file in Directory.GetFiles(directoryPath))
            {
                FileInfo f = new FileInfo(file);
                // The extension is compared in lower case, so .DLL files are picked up too.
                // Subfolders are not searched.
                if (f.Extension.ToLower() == ".dll")
                {
                    var loadedAssembly = Assembly.LoadFrom(file);
                    // Matched by full name against assemblies already in the domain or added
                    // earlier in this loop. A match skips only the by-name Load below, because
                    // LoadFrom above has already run.
                    var result = existingAssemblies.FirstOrDefault(x => x.FullName == loadedAssembly.FullName);
                    if (result == null)
                    {
                        AppDomain.CurrentDomain.Load(loadedAssembly.GetName());
                        existingAssemblies.Add(loadedAssembly);
                    }
                }
            }
        }

        /// <summary>
        /// Waits for Enter before exiting with code 1, so an unattended run blocks here unless
        /// standard input is redirected.
        /// </summary>
        static void UnhandledExceptionTrapper(object sender, UnhandledExceptionEventArgs e)
        {
            Bot.DisconnectAllBots();
            Console.WriteLine(e.ExceptionObject.ToString());
            Console.WriteLine("Press Enter to continue");
            Console.ReadLine();
            Environment.Exit(1);
        }

        [STAThread]
        static void Main(string[] args)
        {
            // Registered first so that failures during the license checks also reach the trapper.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionTrapper);

            bool isLicenseValid = false;
            string licenseMessage = string.Empty;
            License license = null;

            // Without this file isLicenseValid stays false and the run stops below.
            if (File.Exists(Path.Combine(HelperFunctions.LicenseDirectory, "VLIIPC")))
            {
                using (MemoryStream licenseStream = new MemoryStream())
                using (StreamWriter writer = new StreamWriter(licenseStream))
                    try
                    {
                        var licenseData = EncryptDecryptString.Decrypt(File.ReadAllText(Path.Combine(HelperFunctions.LicenseDirectory, "VLIIPC")), "LICENSE_FILE_KEY_PLACEHOLDER");
                        writer.Write(licenseData);
                        // Flush moves the buffered text into the stream and Seek rewinds it.
                        // Without both, License.Load would read nothing.
                        writer.Flush();
                        licenseStream.Seek(0, SeekOrigin.Begin);
                        license = License.Load(licenseStream);
                    }
                    catch (Exception ex)
                    {
                        // Any decrypt or load failure leaves license null, so the validation below
                        // is skipped.
                        licenseMessage = @"Invalid License" + ex.Message;
                        isLicenseValid = false;
                    }


                if (license != null)
                {
                    isLicenseValid = InternalLicenseValidator.ValidateLicense(license, out licenseMessage);
                }
            }
            if (!isLicenseValid)
            {
                Console.Write(string.Format("Invalid License. Can't continue..."));
                return;
            }
            else if(InternalLicenseValidator.CurrentLicense.Type == LicenseType.Trial)
            {
                Console.Write(string.Format("Batch mode is not supported with trial license. Please contact support."));
                return;
            }

            ExecutionProperty.IsInConsoleMode = true;
            string flowPath = "";
            string logDir = "";
            string instanceId = "";
            bool debug = true;

            // With no arguments nothing runs: the process only disconnects the bots and exits.
            if (args.Length >= 1)
            {

                var options = new OptionSet() {
            { "fp=", "Flow Path", v => flowPath = v },   
                                {"logDir=", "Log File Path", v => logDir = v},
                                {"pid=", "Persisted Instance ID", v =>instanceId = v },
                                {"debugMode=", "Debug Mode", v =>{
                                    // Debug mode stays on unless the value is false, no or 0 in
                                    // any case. Any other text, a typo included, keeps it on.
                                    if(v == null || v.ToUpper() == "FALSE" || v.ToUpper() == "NO" || v.ToUpper() == "0")
                                    debug = false;
                                    else
                                    debug = true;
                                } }
                               };
                // Parse returns the arguments that match no option. They are read below as flow
                // variables in the form -name=value.
                List<string> variableArgs = options.Parse(args);

                // Removes one pair of surrounding quotes. A missing fp leaves the path empty, and
                // FileInfo then throws.
                if (flowPath.StartsWith("\"") && flowPath.EndsWith("\""))
                {
                    flowPath = flowPath.Substring(1, flowPath.Length - 2);
                }

                string flowDir = new FileInfo(flowPath).Directory.FullName;
                // Hooked before loading so that references of the flow's DLLs can also be resolved
                // from the add-on folders.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);
                LoadExternalAssemblies(flowDir);

                List<AppVariable> variablesToUse = new List<AppVariable>();

                Dictionary<string, object> variablesToUseDictionary = new Dictionary<string, object>();

                foreach (string arg in variableArgs)
                {
                    if (arg.Split("=".ToCharArray(), 2).Count() == 2)
                    {
                        // Example: -Total=a=b gives the name Total and the value a=b. The name is
                        // cut at the first '=' and loses its first character, the dash.
                        string variableName = arg.Split("=".ToCharArray())[0];
                        variableName = variableName.Substring(1);
                        string variableValue = arg.Split("=".ToCharArray(), 2)[1];

                        if (variableName != "logDir")
                        {
                            variablesToUse.Add(new AppVariable() { VariableName = variableName, VariableValue = variableValue });
                            // The list keeps every entry in order, while the dictionary keeps only
                            // the first value of each name.
                            if (!variablesToUseDictionary.ContainsKey(variableName))
                                variablesToUseDictionary.Add(variableName, variableValue);

                        }
                    }
                }

                using (FlowExecutor f = new FlowExecutor(flowPath, logDir))
                {
                    // Variables given on the command line are not applied when a persisted
                    // instance is resumed with pid.
                    if (variablesToUse.Count > 0 && string.IsNullOrEmpty(instanceId))
                    {
                        f.OvderrideVariables(variablesToUse);
                    }

                    ExecutionProperty.IsInDebugMode = debug;

                    if (!string.IsNullOrEmpty(instanceId))
                    {
                        Guid g = Guid.Empty;
                        // A pid that is not a GUID runs nothing and sets exit code -1.
                        if (Guid.TryParse(instanceId, out g))
                        {
                            f.ExecuteFlow(true, g);
                        }
                        else
                        {
                            Environment.ExitCode = -1;
                        }

                    }
                    else
                    {
                        f.ExecuteFlow(true);
                    }

                }
            }

            Bot.DisconnectAllBots();
        }

        /// <summary>
        /// Looks in AddonsLibDirectory, then in AddonsDirectory, by simple name only, so version
        /// and culture are ignored. Returning null lets the runtime report the load failure.
        /// </summary>
        private static Assembly LoadFromSameFolder(object sender, ResolveEventArgs args)
        {
            string dllPath = Path.Combine(HelperFunctions.AddonsLibDirectory, new AssemblyName(args.Name).Name + ".dll");
            if (!File.Exists(dllPath))
            {
                dllPath = Path.Combine(HelperFunctions.AddonsDirectory, new AssemblyName(args.Name).Name + ".dll");
                if (!File.Exists(dllPath))
                    return null;
            }
            return Assembly.LoadFrom(dllPath);
        }

        static Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return LoadFromSameFolder(sender, args);
        }
    }
}
