using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Activities.Statements;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel.Activities;
using System.Windows;

namespace Tasks.Automation.Common
{
    public class VariablesHelper
    {
        public static string WorkflowXaml { get; set; }

        /// <summary>
        /// True only when the flowchart's own variables hold the name; nested scopes are not
        /// searched.
        /// </summary>
        public static bool VariableExists(Flowchart root, WorkflowDesigner designer, string variableName)
        {
            if (root
                .Variables
                .FirstOrDefault(x => x.Name == variableName) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Same search; v receives the first variable with the name, or null.
        /// </summary>
        public static bool VariableExists(Flowchart root, WorkflowDesigner designer, string variableName, out Variable v)
        {
            v = null;
            if (root
                .Variables
                .FirstOrDefault(x => x.Name == variableName) != null)
            {
                v = root
                .Variables
                .FirstOrDefault(x => x.Name == variableName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches v by name among the model items of the root's variables. Returns null when none
        /// matches.
        /// </summary>
        public static ModelItem GetVariableModelItem(Variable v, WorkflowDesigner designer)
        {
            foreach (ModelItem miv in designer.Context.Services.GetService<ModelService>().Root.Content.Value.Properties["Variables"].Collection)
            {
                if (miv.Properties["Name"] != null && miv.Properties["Name"].ComputedValue != null && miv.Properties["Name"].ComputedValue.ToString() == v.Name)
                {
                    return miv;
                }
            }
            return null;
        }

        /// <summary>
        /// An existing variable of another type makes the as-cast return null. New variables are
        /// added through the designer model, and miv is their model item.
        /// </summary>
        public static Variable<T> GetOrCreateVariable<T>(Flowchart root, WorkflowDesigner designer, string variableName,
            T tDefault, out ModelItem miv)
        {
            if (root
                .Variables
                .FirstOrDefault(x => x.Name == variableName) != null)
            {
                var properties = designer.Context.Services.GetService<ModelService>().Root.Content.Value.Properties["Variables"];
                miv = properties.Collection.FirstOrDefault(x => x.Name == variableName);
                return root
                .Variables
                .FirstOrDefault(x => x.Name == variableName) as Variable<T>;
            }

            // tDefault becomes the variable's default value.
            var v = new Variable<T>(variableName, tDefault);
            var variablesProperty = designer.Context.Services.GetService<ModelService>().Root.Content.Value.Properties["Variables"];
            miv = variablesProperty.Collection.Add(v);
            return v;
        }



        /// <summary>
        /// When a variable with v's name exists, that variable is returned and v is not added.
        /// </summary>
        public static Variable GetOrCreateVariable(Flowchart root, WorkflowDesigner designer, Variable v, out ModelItem miv)
        {
            if (root
                .Variables
                .FirstOrDefault(x => x.Name == v.Name) != null)
            {
                var properties = designer.Context.Services.GetService<ModelService>().Root.Content.Value.Properties["Variables"];
                miv = properties.Collection.FirstOrDefault(x => x.Name == v.Name);
                return root
                .Variables.FirstOrDefault(x => x.Name == v.Name);
            }

            var variablesProperty = designer.Context.Services.GetService<ModelService>().Root.Content.Value.Properties["Variables"];
            miv = variablesProperty.Collection.Add(v);
            return v;
        }



        /// <summary>
        /// Appends node to the selected flowchart and wires the previous last node to it. A
        /// FlowStep is wired through Next; a FlowDecision through True, or through False if True is
        /// already set.
        /// </summary>
        public static ModelItem AddNodeToChart(WorkflowDesigner designer, FlowNode node)
        {
            ModelItem modelItem = null;

            ModelProperty properties = null;

            foreach (var c in designer.Context.Items)
            {
                if (c is Selection)
                {
                    // The primary selection must be the flowchart that receives the node.
                    modelItem = ((Selection)c).PrimarySelection;
                    break;
                }
            }

            properties = modelItem.Properties["Nodes"];
            if (properties != null)
            {
                var mi = properties.Collection.Add(node);
                // With a single node there is nothing to wire.
                if (properties.Collection.Count > 1)
                {
                    if (properties.Collection[properties.Collection.Count - 2].Properties
                        .FirstOrDefault(x => x.Name == "Next") != null)
                        properties.Collection[properties.Collection.Count - 2].Properties["Next"].SetValue(mi);
                    else if (properties.Collection[properties.Collection.Count - 2].Properties
                        .FirstOrDefault(x => x.Name == "True") != null)
                    {
                        // A decision whose two branches are both set is left unconnected to the
                        // new node.
                        if (properties.Collection[properties.Collection.Count - 2].Properties["True"].Value == null)
                            properties.Collection[properties.Collection.Count - 2].Properties["True"].SetValue(mi);
                        else if (properties.Collection[properties.Collection.Count - 2].Properties
                             .FirstOrDefault(x => x.Name == "False") != null &&
                             properties.Collection[properties.Collection.Count - 2].Properties["False"].Value == null)
                            properties.Collection[properties.Collection.Count - 2].Properties["False"].SetValue(mi);
                    }
                }

                return mi;
            }
            return null;
        }

        /// <summary>
        /// A null literal gives default(T). This also covers defaults that are not a Literal, since
        /// the callers' as-casts yield null.
        /// </summary>
        public static T GetLiteralValue<T>(Literal<T> literal)
        {
            if (literal != null)
                return literal.Value;
            return default(T);
        }

        /// <summary>
        /// Lists variables whose type is one of those below, from this scope and from nested
        /// FlowStep actions and Sequence children.
        /// </summary>
        public static List<AppVariable> GetVariables(Activity activity)
        {
            List<AppVariable> list = new List<AppVariable>();

            // TryCatch variables are read, but its Try and Catch bodies are not visited.
            Collection<Variable> variables = null;

            if (activity is Flowchart)
                variables = (activity as Flowchart).Variables;
            else if (activity is Sequence)
                variables = (activity as Sequence).Variables;
            else if (activity is TryCatch)
                variables = (activity as TryCatch).Variables;

            if (variables != null)
            {
                foreach (var var in variables)
                {
                    AppVariable temp = null;
                    if (var.Type == typeof(string))
                    {
                        // A missing string default is listed as an empty string.
                        string value = GetLiteralValue(var.Default as Literal<string>);
                        if (value == null)
                            value = string.Empty;
                        // Scope is the display name of the activity that declares the variable, so
                        // the same name may appear once per scope.
                        temp = new AppVariable() { VariableName = var.Name, VariableValue = value,
                            Scope = activity.DisplayName, VariableType = "string"};
                    }
                    else if (var.Type == typeof(int))
                    {
                        int value = GetLiteralValue(var.Default as Literal<int>);
                        temp = new AppVariable() { VariableName = var.Name, VariableValue = value.ToString(),
                            Scope = activity.DisplayName, VariableType = "int"};
                    }
                    else if (var.Type == typeof(DateTime))
                    {
                        // Only the date part is kept; an unset default shows "0001-01-01".
                        DateTime value = GetLiteralValue(var.Default as Literal<DateTime>);
                        temp = new AppVariable()
                        {
                            VariableName = var.Name,
                            VariableValue = value.ToString("yyyy-MM-dd"),
                            Scope = activity.DisplayName,
                            VariableType = "datetime"
                        };
                    }
                    else if (var.Type == typeof(char))
                    {
                        char value = GetLiteralValue(var.Default as Literal<char>);
                        temp = new AppVariable() { VariableName = var.Name, VariableValue = value.ToString(),
                            Scope = activity.DisplayName, VariableType = "char"};
                    }
                    else if (var.Type == typeof(bool))
                    {
                        bool value = GetLiteralValue(var.Default as Literal<bool>);
                        temp = new AppVariable() { VariableName = var.Name, VariableValue = value.ToString(),
                            Scope = activity.DisplayName, VariableType = "bool"};
                    }
                    else if (var.Type == typeof(long))
                    {
                        long value = GetLiteralValue(var.Default as Literal<long>);
                        temp = new AppVariable() { VariableName = var.Name, VariableValue = value.ToString(),
                            Scope = activity.DisplayName, VariableType = "long"};
                    }
                    else if (var.Type == typeof(decimal))
                    {
                        decimal value = 0;
                        // A decimal default written as a VB expression is parsed from its text;
                        // unparsable text gives 0.
                        if (var.Default is Literal<decimal>)
                        {
                            value = GetLiteralValue(var.Default as Literal<decimal>);
                        }
                        else if (var.Default is Microsoft.VisualBasic.Activities.VisualBasicValue<decimal>)
                        {
                            decimal.TryParse((var.Default as Microsoft.VisualBasic.Activities.VisualBasicValue<decimal>).ExpressionText, out value);
                        }
                        temp = new AppVariable() { VariableName = var.Name, VariableValue = value.ToString(),
                            Scope = activity.DisplayName, VariableType = "decimal"};
                    }
                    else if (var.Type == typeof(float))
                    {
                        float value = GetLiteralValue(var.Default as Literal<float>);
                        temp = new AppVariable() { VariableName = var.Name, VariableValue = value.ToString(),
                            Scope = activity.DisplayName, VariableType = "float"};
                    }
                    if (temp != null)
                        list.Add(temp);
                }
            }

            // Only FlowStep actions are followed; decisions and switches are not searched.
            Collection<FlowNode> nodes = null;
            Collection<Activity> activities = null;
            if (activity is Flowchart)
                nodes = (activity as Flowchart).Nodes;
            else if (activity is Sequence)
                activities = (activity as Sequence).Activities;

            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    if (node is FlowStep)
                    {
                        var vars = GetVariables(((FlowStep)node).Action);
                        list.AddRange(vars);
                    }
                }
            }

            if (activities != null)
            {
                foreach (var var in activities)
                {
                    var vars = GetVariables(var);
                    list.AddRange(vars);
                }
            }

            return list;
        }

        /// <summary>
        /// Replaces a null default or updates a Literal&lt;T&gt;. Any other default expression is
        /// left unchanged.
        /// </summary>
        public static void SetVariable<T>(T value, Variable variable)
        {
            if (variable.Default == null)
                variable.Default = new Literal<T>(value);
            else if (variable.Default is Literal<T> literal)
                literal.Value = value;
        }

        /// <summary>
        /// Decrypts the string literal defaults of the flowchart's own variables in place and
        /// returns the same flowchart.
        /// </summary>
        public static Flowchart UpdateFlowEncryptedVariablesForRun(Flowchart flow)
        {
            foreach (var var in flow.Variables)
            {
                if (var.Type == typeof(string))
                {
                    string value = GetLiteralValue(var.Default as Literal<string>);

                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            string clearText = Tasks.Automation.Common.EncryptDecryptString.Decrypt(value, "<encryption-key>");
                            var.Default = new Literal<string>(clearText);
                        }
                        catch (Exception)
                        {
                            // A value that fails to decrypt is kept as it was.
                            continue;
                        }
                    }
                }
            }

            return flow;
        }

        /// <summary>
        /// Applies values by name, first to DynamicActivity arguments, then to scope variables,
        /// recursing like GetVariables. A null or empty list does nothing.
        /// </summary>
        public static void SetVariables(Activity activity, List<AppVariable> variables)
        {
            if (variables == null || variables.Count == 0)
                return;

            if (activity is DynamicActivity)
            {
                foreach (var variable in variables)
                {
                    if ((activity as DynamicActivity).Properties.Contains(variable.VariableName))
                    {
                        // Only InArgument properties of string, int, bool, long or DateTime are
                        // set; others are skipped.
                        if ((activity as DynamicActivity).Properties[variable.VariableName].Type.Name == "InArgument`1")
                        {
                            if ((activity as DynamicActivity).Properties[variable.VariableName].Type.GenericTypeArguments[0] == typeof(string))
                            {
                                (activity as DynamicActivity).Properties[variable.VariableName].Value = new InArgument<string>(variable.VariableValue);
                            }
                            else if ((activity as DynamicActivity).Properties[variable.VariableName].Type.GenericTypeArguments[0] == typeof(int))
                            {
                                // An unparsable value is logged and thrown, which stops the
                                // remaining assignments.
                                int value = -1;
                                if (int.TryParse(variable.VariableValue, out value))
                                {
                                    (activity as DynamicActivity).Properties[variable.VariableName].Value = new InArgument<int>(value);
                                }
                                else
                                {
                                    Logger.LogMessage($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}", LoggingMode.Debug);
                                    throw new Exception($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}");
                                }
                            }
                            else if ((activity as DynamicActivity).Properties[variable.VariableName].Type.GenericTypeArguments[0] == typeof(bool))
                            {
                                bool value = false;
                                if (bool.TryParse(variable.VariableValue, out value))
                                {
                                    (activity as DynamicActivity).Properties[variable.VariableName].Value = new InArgument<bool>(value);
                                }
                                else
                                {
                                    Logger.LogMessage($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}", LoggingMode.Debug);
                                    throw new Exception($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}");
                                }
                            }
                            else if ((activity as DynamicActivity).Properties[variable.VariableName].Type.GenericTypeArguments[0] == typeof(long))
                            {
                                long value = -1;
                                if (long.TryParse(variable.VariableValue, out value))
                                {
                                    (activity as DynamicActivity).Properties[variable.VariableName].Value = new InArgument<long>(value);
                                }
                                else
                                {
                                    Logger.LogMessage($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}", LoggingMode.Debug);
                                    throw new Exception($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}");
                                }
                            }
                            else if ((activity as DynamicActivity).Properties[variable.VariableName].Type.GenericTypeArguments[0] == typeof(DateTime))
                            {
                                DateTime value = DateTime.MinValue;
                                // Arguments need the full "yyyy-MM-dd HH:mm:ss.fff" format, unlike
                                // variables, which take only yyyy-MM-dd.
                                if (DateTime.TryParseExact(variable.VariableValue, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                                {
                                    (activity as DynamicActivity).Properties[variable.VariableName].Value = new InArgument<DateTime>(value);
                                }
                                else
                                {
                                    Logger.LogMessage($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}", LoggingMode.Debug);
                                    throw new Exception($"Invalid value {variable.VariableValue} specified for argument: {variable.VariableName}");
                                }
                            }
                        }
                    }
                }
            }

            Collection<Variable> activityVariables = null;
            if (activity is Flowchart)
                activityVariables = (activity as Flowchart).Variables;
            else if (activity is Sequence)
                activityVariables = (activity as Sequence).Variables;
            else if (activity is TryCatch)
                activityVariables = (activity as TryCatch).Variables;

            if (activityVariables != null)
            {
                foreach (var var in activityVariables)
                {
                    // If the list repeats a name, the first entry wins.
                    if (variables
                        .FirstOrDefault(x => x.VariableName == var.Name) != null)
                    {
                        SetVariableValue(variables
                            .FirstOrDefault(x => x.VariableName == var.Name), var);
                    }
                }
            }

            Collection<FlowNode> nodes = null;
            Collection<Activity> activities = null;
            if (activity is Flowchart)
                nodes = (activity as Flowchart).Nodes;
            else if (activity is Sequence)
                activities = (activity as Sequence).Activities;

            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    if (node is FlowStep)
                    {
                        SetVariables(((FlowStep)node).Action, variables);
                    }
                }
            }

            if (activities != null)
            {
                foreach (var item in activities)
                {
                    SetVariables(item, variables);
                }
            }
        }

        /// <summary>
        /// Overrides defaults with environment variables of the same name. Unset or empty ones are
        /// skipped.
        /// </summary>
        public static void SetVariablesFromEnvironment(Activity activity)
        {
            Collection<Variable> variables = null;

            if (activity is Flowchart)
                variables = (activity as Flowchart).Variables;
            else if (activity is Sequence)
                variables = (activity as Sequence).Variables;
            else if (activity is TryCatch)
                variables = (activity as TryCatch).Variables;

            if (variables != null)
            {
                foreach (var var in variables)
                {
                    if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable(var.Name)))
                        SetVariableValue(new AppVariable() { VariableName = var.Name, VariableValue = System.Environment.GetEnvironmentVariable(var.Name) }, var);
                }
            }

            Collection<FlowNode> nodes = null;
            Collection<Activity> activities = null;
            if (activity is Flowchart)
                nodes = (activity as Flowchart).Nodes;
            else if (activity is Sequence)
                activities = (activity as Sequence).Activities;

            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    if (node is FlowStep)
                    {
                        SetVariablesFromEnvironment(((FlowStep)node).Action);
                    }
                }
            }

            if (activities != null)
            {
                foreach (var item in activities)
                {
                    SetVariablesFromEnvironment(item);
                }
            }
        }

        /// <summary>
        /// Conversions never throw. Unparsable text stores 0 for numbers (TryParse resets its out
        /// value), false for bool and DateTime.MinValue for dates.
        /// </summary>
        private static void SetVariableValue(AppVariable appVar, Variable item)
        {
            if (appVar == null || appVar.VariableValue == null)
                return;

            if (item.Type == typeof(string))
            {
                string newValue = appVar.VariableValue?.ToString();

                if (item.Default == null)
                    item.Default = new Literal<string>();

                SetVariable(newValue, item);
            }
            else if (item.Type == typeof(DateTime))
            {
                DateTime newValue = DateTime.MinValue;
                // The null provider means the current culture.
                DateTime.TryParseExact(appVar.VariableValue, "yyyy-MM-dd", null,
                    DateTimeStyles.None, out newValue);

                SetVariable(newValue, item);
            }
            else if (item.Type == typeof(int))
            {
                int newValue = -1;
                int.TryParse(appVar.VariableValue?.ToString(), out newValue);

                SetVariable(newValue, item);
            }
            else if (item.Type == typeof(bool))
            {
                bool newValue = false;
                bool.TryParse(appVar.VariableValue?.ToString(), out newValue);

                SetVariable(newValue, item);
            }
            else if (item.Type == typeof(long))
            {
                long newValue = -1L;
                long.TryParse(appVar.VariableValue?.ToString(), out newValue);

                SetVariable(newValue, item);
            }
            else if (item.Type == typeof(decimal))
            {
                decimal newValue = decimal.MinusOne;
                decimal.TryParse(appVar.VariableValue?.ToString(), out newValue);

                SetVariable(newValue, item);
            }
            else if (item.Type == typeof(float))
            {
                float newValue = -1;
                float.TryParse(appVar.VariableValue?.ToString(), out newValue);

                SetVariable(newValue, item);
            }
        }

        /// <summary>
        /// The first row is a header and is skipped. Columns are read by position as name, type,
        /// value and scope, not by header name. An empty file gives an empty list.
        /// </summary>
        public static List<AppVariable> ReadVariables(string csvPath)
        {
            var appVariables = new List<AppVariable>();

            using (var reader = File.OpenText(csvPath))
            {
                var csv = new CsvReader(reader);
                if (csv.Read())
                    csv.ReadHeader();
                while (csv.Read())
                {
                    var rec = csv.Context.Record;
                    var v = new AppVariable()
                    {
                        VariableName = rec[0],
                        VariableType = rec[1],
                        VariableValue = rec[2],
                        Scope = rec[3]
                    };

                   appVariables.Add(v);
                }
            }

            return appVariables;
        }

        /// <summary>
        /// Writes to a new temp file and returns its path; the caller must delete it. The header
        /// row comes from AppVariable's members.
        /// </summary>
        public static string WriteVariables(List<AppVariable> variables)
        {
            var tempVarsPath = System.IO.Path.GetTempFileName();
            using (var writer = File.CreateText(tempVarsPath))
            {
                var csv = new CsvWriter(writer);
                csv.WriteRecords(variables);
            }

            return tempVarsPath;
        }
    }
}
