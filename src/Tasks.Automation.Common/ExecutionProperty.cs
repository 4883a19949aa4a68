using System;
using System.Configuration;
using System.IO;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Settings of the current execution.
    /// </summary>
    public static class ExecutionProperty
    {
        /// <summary>
        /// Static settings, shared by everything in the process.
        /// </summary>
        public static bool IsInConsoleMode { get; set; }

        public static bool IsInDebugMode { get; set; }

        public static string PersistenceDBDetails { get; set; }

        public static string ExecutionID { get; set; }
    }

    public static class StaticVariables
    {
        /// <summary>
        /// Defaults to the console.
        /// </summary>
        public static TextWriter AppLogger = Console.Out;

        public static string ExternalEntityAssemblies = HelperFunctions.AddonsDirectory;
    }

    public static class ProjectSettingHelper
    {
        /// <summary>
        /// Loads the project settings that the application configuration holds.
        /// </summary>
        public static void LoadProjectSettings()
        {
            // A missing setting keeps the current value instead of clearing it.
            ExecutionProperty.PersistenceDBDetails = ConfigurationManager.AppSettings["PersistenceDBDetails"] ?? ExecutionProperty.PersistenceDBDetails;
            StaticVariables.ExternalEntityAssemblies = ConfigurationManager.AppSettings["ExternalEntityAssemblies"] ?? StaticVariables.ExternalEntityAssemblies;
        }
    }

    public static class AppiumHelper
    {
        /// <summary>
        /// FlowExecutor's constructor replaces this with the log directory.
        /// </summary>
        public static string WORKING_DIRECTORY = Environment.CurrentDirectory;
    }
}
