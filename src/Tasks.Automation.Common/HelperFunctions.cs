using Microsoft.VisualBasic.Activities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Activities;
using System.Activities.Presentation;
using OpenQA.Selenium;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xaml;
using System.Xml.Serialization;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// This class contains various helper functions used through out the application
    /// </summary>
    public static class HelperFunctions
    {
        /// <summary>
        /// For a given string split it to its constituent words in camel case.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SplitCamelCase(this string str)
        {
            // The inner pass ends an acronym before the word that follows it, so "XMLParser"
            // becomes "XML Parser". The outer pass splits after each lowercase letter, so
            // "camelCase" becomes "camel Case". \P{Ll} also matches digits, so "value2" becomes
            // "value 2". A null string throws.
            return System.Text.RegularExpressions.Regex.Replace(
                System.Text.RegularExpressions.Regex.Replace(
                    str,
                    @"(\P{Ll})(\P{Ll}\p{Ll})",
                    "$1 $2"
                ),
                @"(\p{Ll})(\P{Ll})",
                "$1 $2"
            );
        }

        /// <summary>
        /// Utility function to uppercase the first letter of a string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UpperFirstLetter(this string str)
        {
            // Null and empty input both give an empty string, never null. Only the first character
            // changes, and ToUpper follows the current culture.
            if (!String.IsNullOrEmpty(str))
                return str.First().ToString().ToUpper() + str.Substring(1);
            else
                return String.Empty;
        }

        /// <summary>
        /// This utility function is used to parse a string in the form of key:[:]value[:]
        /// and convert it to a Dictionary
        /// </summary>
        /// <param name="rawString">The string in key:[:]value[:] form</param>
        /// <param name="globalSeparator">The separator to use for separating each key value pair</param>
        /// <param name="localSeparator">Thee separator to use for separation key and value</param>
        /// <returns>The key:value[:] string in Dictionary format</returns>
        public static Dictionary<string, string> GetDictionary(string rawString, string globalSeparator, string localSeparator)
        {
            if (!string.IsNullOrEmpty(rawString))
            {
                // Each character of globalSeparator is a separator on its own, and empty pieces
                // are dropped, so doubled separators collapse. A null separator throws.
                List<string> dicts = rawString.Split(globalSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList<string>();
                Dictionary<string, string> retDictionary = new Dictionary<string, string>();
                foreach (string d in dicts)
                {
                    string[] dictKeyValue = d.Split(localSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // The &comma;, &colon; and &dot; escapes are decoded only after splitting, so
                    // they can carry separator characters into keys and values: "k:a&colon;b" with
                    // ":" as localSeparator gives key "k" and value "a:b".
                    dictKeyValue = dictKeyValue.Select(x => x.Replace("&comma;", ",")).ToArray();
                    dictKeyValue = dictKeyValue.Select(x => x.Replace("&colon;", ":")).ToArray();
                    dictKeyValue = dictKeyValue.Select(x => x.Replace("&dot;", ".")).ToArray();
                    // Pieces that do not split into exactly one key and one value are skipped
                    // without notice.
                    if (dictKeyValue.Length == 2)
                    {
                        // A repeated key makes Add throw ArgumentException, so keys must be
                        // unique.
                        retDictionary.Add(dictKeyValue[0], dictKeyValue[1]);
                    }
                }
                return retDictionary;
            }
            else
            {
                // Null or empty input yields an empty dictionary here, while GetList throws for
                // the same input.
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// This utility function is used to parse a string in the form of key:[:]value[:]
        /// and convert it to a list of strings. The separator parameter is used to separate
        /// each key value pair
        /// </summary>
        /// <param name="rawString">the string in the key:[:]value[:] format</param>
        /// <param name="separator">The separator used to split the string</param>
        /// <returns>List of strings as result of the splitting function</returns>
        public static List<string> GetList(string rawString, string separator, bool removeEmptyEntries = true)
        {
            // RemoveEmptyEntries is the default, so "a,,b" split on "," gives ["a","b"]. With
            // removeEmptyEntries false it gives ["a","","b"].
            StringSplitOptions option = StringSplitOptions.RemoveEmptyEntries;
            if (!removeEmptyEntries)
            {
                option = StringSplitOptions.None;
            }
            if (!string.IsNullOrEmpty(rawString))
            {
                // Every character of separator is a separator on its own.
                return rawString.Split(separator.ToCharArray(), option).ToList<string>();
            }
            else
            {
                // Null or empty input throws instead of returning an empty list, so callers must
                // check first.
                throw new Exception("Raw string is not valid");
            }
        }

        /// <summary>
        /// Gets the visual basic settings for workflow element and the stores the assemblies in a static list
        /// This is used by the workflow designer to know what all assemblies are available for which namespace
        /// This enables the workflow designer to provide intellisense support while using the VB language
        /// </summary>
        /// <param name="directoryPath">The path where the workflow dll and executable files are placed created by the workflow designer</param>
        /// <returns></returns>
        public static VisualBasicSettings GetVisualBasicSettings(string directoryPath)
        {
            // Clear previous dlls
            CustomAssembly.Clear();
            // For Imports.txt entries this list holds assembly full names, but for scanned files
            // it holds file paths. Only the paths can match the Contains checks in the later
            // directory loops.
            List<string> assemblyUsed = new List<string>();
            VisualBasicSettings newSettings = new VisualBasicSettings();
            try
            {
                // Main imports file
                string[] allLines = File.ReadAllLines("Imports.txt");
                // Imports.txt is read relative to the current working directory. Each line is
                // import;assembly[;include], and blank lines and lines starting with # are
                // ignored.
                foreach (string line in allLines)
                {
                    if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                    {
                        // A line with no ';' makes the [1] index throw, which ends the whole call
                        // with null.
                        string import = line.Split(";".ToCharArray())[0];
                        string assemblyName = line.Split(";".ToCharArray())[1];
                        string include = string.Empty;
                        if (line.Split(";".ToCharArray()).Count() > 2)
                        {
                            include = line.Split(";".ToCharArray())[2];
                        }
                        // With include "true" in any case, the assembly is loaded and every
                        // namespace in it is imported, and the import column is ignored. Otherwise
                        // the import column is used as given and nothing is loaded.
                        if (include.ToLower() == "true")
                        {
                            // Load and GetTypes failures are not caught per line here, so they
                            // also turn the whole result into null.
                            Assembly assembly = Assembly.Load(assemblyName);
                            if (assembly.DefinedTypes.Count() > 0)
                            {
                                IEnumerable<String> namespaceList = assembly.GetTypes().Select(type => type.Namespace).Distinct();
                                assemblyUsed.Add(assembly.FullName);
                                foreach (var nspace in namespaceList)
                                {
                                    // Types in the global namespace have a null Namespace. Those,
                                    // and namespaces not starting with a letter, are left out.
                                    if (!string.IsNullOrEmpty(nspace) && !string.IsNullOrEmpty(nspace.Trim()) && Char.IsLetter(nspace[0]))
                                    {
                                        VisualBasicImportReference vbImportRef = new VisualBasicImportReference()
                                        {
                                            Assembly = assembly.FullName,
                                            Import = nspace.Trim()
                                        };
                                        newSettings.ImportReferences.Add(vbImportRef);
                                    }
                                }
                            }
                        }
                        else
                        {
                            newSettings.ImportReferences.Add(new VisualBasicImportReference { Import = import, Assembly = assemblyName });
                        }
                    }
                }
                
                // The second Imports.txt under LicenseDirectory is optional and uses the same
                // format. Its entries are appended after the main file, and a parsing failure
                // aborts the call in the same way.
                if(File.Exists(Path.Combine(LicenseDirectory, "Imports.txt")))
                {
                    string[] lines = File.ReadAllLines(Path.Combine(LicenseDirectory, "Imports.txt"));
                    foreach (string line in lines)
                    {
                        if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                        {
                            string import = line.Split(";".ToCharArray())[0];
                            string assemblyName = line.Split(";".ToCharArray())[1];
                            string include = string.Empty;
                            if (line.Split(";".ToCharArray()).Count() > 2)
                            {
                                include = line.Split(";".ToCharArray())[2];
                            }
                            if (include.ToLower() == "true")
                            {
                                Assembly assembly = Assembly.Load(assemblyName);
                                if (assembly.DefinedTypes.Count() > 0)
                                {
                                    IEnumerable<String> namespaceList = assembly.GetTypes().Select(type => type.Namespace).Distinct();
                                    assemblyUsed.Add(assembly.FullName);
                                    foreach (var nspace in namespaceList)
                                    {
                                        if (!string.IsNullOrEmpty(nspace) && !string.IsNullOrEmpty(nspace.Trim()) && Char.IsLetter(nspace[0]))
                                        {
                                            VisualBasicImportReference vbImportRef = new VisualBasicImportReference()
                                            {
                                                Assembly = assembly.FullName,
                                                Import = nspace.Trim()
                                            };
                                            newSettings.ImportReferences.Add(vbImportRef);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                newSettings.ImportReferences.Add(new VisualBasicImportReference { Import = import, Assembly = assemblyName });
                            }
                        }
                    }
                }

                // A missing directoryPath is skipped, and the remaining sources are still read.
                if (Directory.Exists(directoryPath))
                {
                    // Check all custom workflow element directories
                    foreach (var dllFile in Directory.GetFiles(directoryPath))
                    {
                        FileInfo fileInfo = new FileInfo(dllFile);
                        if (fileInfo.Extension.ToLower() == ".dll")
                        {
                            try
                            {
                                // LoadFrom keeps the assembly loaded in the AppDomain even after
                                // CustomAssembly is cleared.
                                Assembly assembly = Assembly.LoadFrom(dllFile);
                                // The assembly is added before the type check, so CustomAssembly
                                // lists every .dll from directoryPath that loads, including ones
                                // with no types.
                                CustomAssembly.Add(assembly);
                                if (assembly.DefinedTypes.Count() > 0)
                                {
                                    IEnumerable<String> namespaceList = assembly.GetTypes().Select(type => type.Namespace).Distinct();
                                    // The path is recorded so the root and lib loops skip this
                                    // same file.
                                    assemblyUsed.Add(dllFile);
                                    foreach (var nspace in namespaceList)
                                    {
                                        if (!string.IsNullOrEmpty(nspace) && !string.IsNullOrEmpty(nspace.Trim()) && Char.IsLetter(nspace[0]))
                                        {
                                            VisualBasicImportReference vbImportRef = new VisualBasicImportReference()
                                            {
                                                Assembly = assembly.FullName,
                                                Import = nspace.Trim()
                                            };
                                            newSettings.ImportReferences.Add(vbImportRef);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure for one file is logged and skipped, and the remaining
                                // files are still read.
                                StaticVariables.AppLogger.WriteLine("Error loading assembly required for flow. Assembly file:");
                                StaticVariables.AppLogger.WriteLine(dllFile);
                                StaticVariables.AppLogger.WriteLine(ex.Message);
                                if (ex.InnerException != null)
                                {
                                    StaticVariables.AppLogger.WriteLine(ex.InnerException.Message);
                                }
                            }
                        }
                    }
                }

                // Check VIP root directory
                foreach (var dllFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                {
                    FileInfo fileInfo = new FileInfo(dllFile);
                    // Only .dll files in the application directory are scanned here, minus the two
                    // excluded name prefixes. These assemblies are not added to CustomAssembly.
                    if (fileInfo.Extension.ToLower() == ".dll" && 
                        !fileInfo.Name.ToLower().StartsWith("actipro") &&
                        !fileInfo.Name.ToLower().StartsWith("xceed"))
                    {
                        try
                        {
                            Assembly assembly = Assembly.LoadFrom(dllFile);
                            if (assembly.DefinedTypes.Count() > 0 && !assemblyUsed.Contains(dllFile))
                            {
                                IEnumerable<String> namespaceList = assembly.GetTypes().Select(type => type.Namespace).Distinct();
                                assemblyUsed.Add(dllFile);
                                foreach (var nspace in namespaceList)
                                {
                                    if (!string.IsNullOrEmpty(nspace) && !string.IsNullOrEmpty(nspace.Trim()) && Char.IsLetter(nspace[0]))
                                    {
                                        VisualBasicImportReference vbImportRef = new VisualBasicImportReference()
                                        {
                                            Assembly = assembly.FullName,
                                            Import = nspace
                                        };
                                        newSettings.ImportReferences.Add(vbImportRef);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            StaticVariables.AppLogger.WriteLine("Error loading assembly from VIP root. Assembly file:");
                            StaticVariables.AppLogger.WriteLine(dllFile);
                            StaticVariables.AppLogger.WriteLine(ex.Message);
                            if (ex.InnerException != null)
                            {
                                StaticVariables.AppLogger.WriteLine(ex.InnerException.Message);
                            }
                        }
                    }
                }

                // The lib directory is optional. A missing one gives an empty loop instead of an
                // exception.
                foreach(var dllFile in Directory.Exists(AddonsLibDirectory) ? Directory.GetFiles(AddonsLibDirectory) : new string[0])
                {
                    FileInfo fileInfo = new FileInfo(dllFile);
                    if (fileInfo.Extension.ToLower() == ".dll" && !fileInfo.Name.ToLower().StartsWith("tasks.automation"))
                    {
                        try
                        {
                            Assembly assembly = Assembly.LoadFrom(dllFile);
                            if (assembly.DefinedTypes.Count() > 0 && !assemblyUsed.Contains(dllFile))
                            {
                                IEnumerable<String> namespaceList = assembly.GetTypes().Select(type => type.Namespace).Distinct();
                                assemblyUsed.Add(dllFile);
                                foreach (var nspace in namespaceList)
                                {
                                    if (!string.IsNullOrEmpty(nspace) && !string.IsNullOrEmpty(nspace.Trim()) && Char.IsLetter(nspace[0]))
                                    {
                                        VisualBasicImportReference vbImportRef = new VisualBasicImportReference()
                                        {
                                            Assembly = assembly.FullName,
                                            Import = nspace.Trim()
                                        };
                                        newSettings.ImportReferences.Add(vbImportRef);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            StaticVariables.AppLogger.WriteLine("Error loading assembly required from lib. Assembly file:");
                            StaticVariables.AppLogger.WriteLine(dllFile);
                            StaticVariables.AppLogger.WriteLine(ex.Message);
                            if (ex.InnerException != null)
                            {
                                StaticVariables.AppLogger.WriteLine(ex.InnerException.Message);
                            }
                        }
                    }
                }
                return newSettings;
            }
            catch (Exception ex)
            {
                StaticVariables.AppLogger.WriteLine("Error getting visual basic settings:");
                StaticVariables.AppLogger.WriteLine(ex.Message);
                if(ex.InnerException != null)
                {
                    StaticVariables.AppLogger.WriteLine(ex.InnerException.Message);
                }
                // Callers receive null, not partial settings, whenever an error escapes the
                // per-file handlers.
                return null;
            }
        }

        /// <summary>
        /// Generated the commandline given a flow and the arguments
        /// </summary>
        /// <param name="flowPath">The axml filepath for the current flow</param>
        /// <param name="localWd">The localWd containing argument details</param>
        /// <returns>Command line as string</returns>
        public static string GetFlowExecutionCmd(string flowPath, WorkflowDesigner localWd)
        {
            StringBuilder sb = new StringBuilder();
            // BaseDirectory ends with a directory separator, so the executable name is appended
            // directly. {2} is a double quote wrapping flowPath, which keeps a path with spaces as
            // one argument.
            sb.AppendFormat("call \"{0}VIPExecutor.exe\" -fp={2}{1}{2} -debugMode=True ", AppDomain.CurrentDomain.BaseDirectory, flowPath, "\"");

            // localWd.Text must hold loadable XAML, and a load error is not caught here.
            var activity = System.Activities.XamlIntegration.ActivityXamlServices.Load(new StringReader(localWd.Text));
            int i = 1;
            // If the loaded activity is not a DynamicActivity, the command carries no argument
            // placeholders.
            if (activity is DynamicActivity)
            {
                var current = activity as DynamicActivity;
                foreach (var prop in current.Properties)
                {
                    // Only InArgument<T> properties get a placeholder, so OutArgument and
                    // InOutArgument are left out. Numbering starts at 1 in declaration order, so
                    // In1, Out1, In2 give " -In1=%1% -In2=%2%".
                    if (prop.Type.Name == "InArgument`1")
                    {
                        sb.AppendFormat(" -{0}=%{1}%", prop.Name, i);
                        i++;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// This function is used to map a standard table column to a property name
        /// </summary>
        /// <param name="columnList">The collection of DataColumns in the table</param>
        /// <returns>A dictionary of PropertyName vs ColumnName</returns>
        private static Dictionary<string, string> GetColumnPropertyMap(DataColumnCollection columnList)
        {
            Dictionary<string, string> propertyToColumnMap = new Dictionary<string, string>();
            foreach (DataColumn dc in columnList)
            {
                // Keys are column names with spaces removed, so "First Name" is found under
                // FirstName. When two columns reduce to the same key, the first one wins. Matching
                // is case-sensitive.
                if (!propertyToColumnMap.ContainsKey(dc.ColumnName.Replace(" ", string.Empty)))
                {
                    propertyToColumnMap.Add(dc.ColumnName.Replace(" ", string.Empty), dc.ColumnName);
                }
            }
            return propertyToColumnMap;
        }

        /// <summary>
        /// This function is used to convert a DataTable to a list of objects of specified type
        /// </summary>
        /// <typeparam name="T">The type of output we are converting to</typeparam>
        /// <param name="table">The input datatable</param>
        /// <returns>List of objects of the given type</returns>
        public static List<T> DataTableToList<T>(this DataTable table) where T : class, new()
        {
            try
            {
                // This function accepts a DataTable and a generic list type that will be
                // created from the property names of the column headers in the datatable
                var list = new List<T>();
                // This gets all the properties of the type
                var properties = new T().GetType().GetProperties();
                Dictionary<string, string> propertyMap = GetColumnPropertyMap(table.Columns);
                // For each row in the data table
                foreach (var row in table.AsEnumerable())
                {
                    var obj = new T();

                    foreach (var prop in properties)
                    {
                        try
                        {
                            var propertyInfo = obj.GetType().GetProperty(prop.Name);
                            string inputName = prop.Name;
                            // A property with no space-free column match reads the column named
                            // exactly like itself.
                            if (propertyMap.ContainsKey(prop.Name))
                            {
                                inputName = propertyMap[prop.Name];
                            }

                            // Any failure for one property, such as a missing column, DBNull or a
                            // failed conversion, is swallowed and leaves that property at its
                            // default.
                            propertyInfo.SetValue(obj, Convert.ChangeType(row[inputName], propertyInfo.PropertyType), null);
                        }
                        catch { }
                    }

                    list.Add(obj);
                }

                return list;
            }
            catch
            {
                // Failures outside the per-property handler, such as a null table, return null
                // rather than an empty list.
                return null;
            }
        }

        /// <summary>
        /// This function is used to convert a collection of objects of a type to a DataTable
        /// Property names will be used as column names
        /// </summary>
        /// <typeparam name="T">The type of the collection</typeparam>
        /// <param name="items">Collection of items to be converted</param>
        /// <returns>Resulting DataTable</returns>
        public static DataTable GetDataTable<T>(IEnumerable<T> items)
        {
            var tb = new DataTable(typeof(T).Name);
            int extensionDataPosition = 0;
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            bool extensionDataPresent = false;

            foreach (var prop in props)
            {
                var t = prop.PropertyType;
                // DataColumn does not accept Nullable<T>, so the column takes the underlying type.
                if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                {
                    t = new System.ComponentModel.NullableConverter(t).UnderlyingType;
                }
                // A property named ExtensionData, in any case, gets no column.
                if (prop.Name.ToLower() != "extensiondata")
                {
                    tb.Columns.Add(prop.Name, t);
                }
                else
                {
                    extensionDataPresent = true;
                }
                // Counting stops once ExtensionData is met, and that property itself is not
                // counted, so extensionDataPosition equals its index. Without one it equals
                // props.Length.
                if (!extensionDataPresent)
                {
                    extensionDataPosition++;
                }
            }
            foreach (var item in items)
            {
                object[] values = null;
                if (extensionDataPresent)
                {
                    values = new object[props.Length - 1];
                }
                else
                {
                    values = new object[props.Length];
                }

                for (int i = 0; i < props.Length; i++)
                {
                    // Values after ExtensionData shift left by one to stay aligned with the
                    // columns. For A, ExtensionData, B the position is 1, so values[0] is A and
                    // values[1] is B. Columns and values both come from the same props array, so
                    // their order always matches.
                    if (i < extensionDataPosition)
                        values[i] = props[i].GetValue(item, null);
                    else if (i > extensionDataPosition)
                        values[i - 1] = props[i].GetValue(item, null);
                }
                tb.Rows.Add(values);
            }
            return tb;
        }

        /// <summary>
        /// This function is used to combine a path with the directory of the current flow
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string ConvertFlowRelativePathToAbsolute(string path)
        {
            // Path.Combine returns path unchanged when it is already rooted, so absolute paths
            // pass through.
            return Path.Combine(FlowExecutor.FlowDirectory, path);
        }

        /// <summary>
        /// This function retrieves the cpu id the machie.
        /// </summary>
        /// <returns></returns>
        public static string GetCPUID()
        {
            // Returns an empty string when no processor instance is found.
            string CPUInfo = string.Empty;
            using (ManagementClass managClass = new ManagementClass("win32_processor"))
            {
                using (ManagementObjectCollection managCollec = managClass.GetInstances())
                {
                    foreach (ManagementObject managObj in managCollec)
                    {
                        // Only the first instance is read. A null processorID makes ToString throw
                        // here.
                        if (CPUInfo == "")
                        {
                            //Get only the first CPU's ID
                            CPUInfo = managObj.Properties["processorID"].Value.ToString();
                            break;
                        }
                    }
                }
            }
            return CPUInfo;
        }

        /// <summary>
        /// This function is used to check whether the CPU ID retrieved is present
        /// </summary>
        /// <param name="cpuID">The ID to check</param>
        /// <returns>Whether the ID is present or not</returns>
        public static bool CheckCPUID(string cpuID)
        {
            string CPUInfo = string.Empty;
            using (ManagementClass managClass = new ManagementClass("win32_processor"))
            {
                using (ManagementObjectCollection managCollec = managClass.GetInstances())
                {
                    foreach (ManagementObject managObj in managCollec)
                    {
                        // Convert.ToString turns a null ID into "", so CPUInfo stays empty only
                        // when the first ID is null or empty. In that case the next processor is
                        // compared as well; otherwise only the first processor is compared.
                        if (CPUInfo == "")
                        {
                            //Get only the first CPU's ID
                            CPUInfo = Convert.ToString(managObj.Properties["processorID"].Value);
                            if (CPUInfo == cpuID)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This function is used to retrieve the unique motherboard ID
        /// </summary>
        /// <returns>Unique MB ID</returns>
        public static string GetMotherBoardID()
        {
            string serialNumber = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
            {
                using (ManagementObjectCollection moBoards = searcher.Get())
                {
                    foreach (ManagementObject mo in moBoards)
                    {
                        // The cast gives null when SerialNumber is null. The result can therefore
                        // be null, or the empty string when no board is found.
                        serialNumber = (String)mo["SerialNumber"];
                        break;
                    }

                }
            }
            return serialNumber;
        }

        /// <summary>
        /// This function is used to check whether the unique MB ID retrieved is present
        /// </summary>
        /// <param name="motherBoardID">The Unique MB ID</param>
        /// <returns></returns>
        public static bool CheckMotherBoardID(string motherBoardID)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
            {
                using (ManagementObjectCollection moBoards = searcher.Get())
                {
                    foreach (ManagementObject mo in moBoards)
                    {
                        // Every board is compared here, and any match returns true.
                        if ((String)mo["SerialNumber"] == motherBoardID)
                        {
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// This function is used to find a dependency control element of a given type by 
        /// traversing the upper element tree
        /// </summary>
        /// <typeparam name="T">The type type of the control</typeparam>
        /// <param name="child">The child from which the search must start</param>
        /// <returns>The parent control</returns>
        public static T FindParentOfType<T>(this DependencyObject child)
            where T : DependencyObject
        {
            // The search starts at the parent, so child itself is never returned. GetParent throws
            // for objects that are not Visual or Visual3D.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            return FindParentOfType<T>(parentObject);
        }


        /// <summary>
        /// Tries to convert the string to the given primitive datatype.
        /// </summary>
        /// <typeparam name="T">Target datatype</typeparam>
        /// <param name="value">string value which is needs to be converted.</param>
        /// <returns></returns>
        public static T TryConvert<T>(this string value)
          where T : struct
        {
            try
            {
                if (typeof(T) == typeof(DateTime))
                {
                    DateTime dt = DateTime.Now;
                    // Only this exact format parses, using the current culture. On failure
                    // TryParseExact overwrites dt with DateTime.MinValue, so the initial Now is
                    // never returned.
                    DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss.fff", null, System.Globalization.DateTimeStyles.None, out dt);
                    return (T)Convert.ChangeType(dt, typeof(T));
                }
                else
                {
                    // Uses the current culture. A null, malformed or out-of-range value throws and
                    // becomes default(T), which callers cannot tell apart from a real 0 or false.
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }
            catch (Exception)
            {
                return default(T);
            } 
        }

        public static string AppFullName = "Visual Integration Processor";
        public static string AppName = "VIP";
        public static string AppDirectory = "VIP";
        /// <summary>
        /// Static fields initialize in textual order, so AppName must stay above these paths.
        /// Otherwise Path.Combine receives null and type initialization fails.
        /// </summary>
        public static string AddonsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName, "addons");
        public static string AddonsLibDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName, "lib");
        public static string LicenseDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName);
        public static string IntellisenseAdditions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName, "intellisensesetting.txt");
        /// <summary>
        /// Cleared and refilled by each GetVisualBasicSettings call with the assemblies loaded from
        /// its directoryPath.
        /// </summary>
        public static List<Assembly> CustomAssembly = new List<Assembly>();
    }
}
