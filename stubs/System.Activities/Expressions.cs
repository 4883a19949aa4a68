// Stand-in for Windows Workflow Foundation 4: the expression activities (literals, variable and VB identifier references).
// There is no VB compiler here: a VisualBasicValue holds a bare identifier (a variable or argument name) or a plain literal.
using System;
using System.Activities;
using System.Activities.Expressions;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;

namespace System.Activities.Expressions
{
    internal interface ILocationReference
    {
        Location GetLocation(LocationEnvironment environment);
    }

    [ContentProperty("Value")]
    public sealed class Literal<T> : Activity<T>
    {
        public Literal() { }

        public Literal(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        internal override bool TryEvaluate(LocationEnvironment environment, out object value)
        {
            value = Value;
            return true;
        }

        internal override void Run(ActivityInstance instance)
        {
            Result.Set(new ActivityContext(instance), Value);
        }

        public override string ToString() { return Value == null ? "null" : Value.ToString(); }
    }

    public sealed class VariableValue<T> : Activity<T>
    {
        public VariableValue() { }

        public VariableValue(Variable variable)
        {
            Variable = variable;
        }

        public Variable Variable { get; set; }

        internal override bool TryEvaluate(LocationEnvironment environment, out object value)
        {
            value = environment.Find(Variable).Value;
            return true;
        }

        internal override void Run(ActivityInstance instance)
        {
            TryEvaluate(instance.Environment, out object value);
            Result.Set(new ActivityContext(instance), (T)value);
        }
    }

    public sealed class VariableReference<T> : Activity<Location<T>>, ILocationReference
    {
        public VariableReference() { }

        public VariableReference(Variable variable)
        {
            Variable = variable;
        }

        public Variable Variable { get; set; }

        Location ILocationReference.GetLocation(LocationEnvironment environment)
        {
            return environment.Find(Variable);
        }

        internal override void Run(ActivityInstance instance) { }
    }
}

namespace Microsoft.VisualBasic.Activities
{
    public sealed class VisualBasicValue<TResult> : Activity<TResult>
    {
        public VisualBasicValue() { }

        public VisualBasicValue(string expressionText)
        {
            ExpressionText = expressionText;
        }

        public string ExpressionText { get; set; }

        internal override bool TryEvaluate(LocationEnvironment environment, out object value)
        {
            value = VisualBasicEvaluator.Evaluate(ExpressionText, typeof(TResult), environment);
            return true;
        }

        internal override void Run(ActivityInstance instance)
        {
            TryEvaluate(instance.Environment, out object value);
            Result.Set(new ActivityContext(instance), (TResult)value);
        }

        public override string ToString() { return "[" + ExpressionText + "]"; }
    }

    public sealed class VisualBasicReference<TResult> : Activity<Location<TResult>>, ILocationReference
    {
        public VisualBasicReference() { }

        public VisualBasicReference(string expressionText)
        {
            ExpressionText = expressionText;
        }

        public string ExpressionText { get; set; }

        Location ILocationReference.GetLocation(LocationEnvironment environment)
        {
            // The name is matched case-sensitively here, and only against locations declared under
            // that string, whereas Visual Basic identifiers are case-insensitive.
            return environment.Find(ExpressionText.Trim());
        }

        internal override void Run(ActivityInstance instance) { }

        public override string ToString() { return "[" + ExpressionText + "]"; }
    }

    internal static class VisualBasicEvaluator
    {
        // A bare identifier is looked up in scope; a quoted string, a number, True, False or Nothing is a literal.
        public static object Evaluate(string text, Type type, LocationEnvironment environment)
        {
            string expression = (text ?? string.Empty).Trim();
            object value;
            if (expression.Length >= 2 && expression[0] == '"' && expression[expression.Length - 1] == '"')
            {
                value = expression.Substring(1, expression.Length - 2).Replace("\"\"", "\"");
            }
            else if (expression == "Nothing" || expression.Length == 0)
            {
                value = null;
            }
            else if (expression == "True" || expression == "False")
            {
                value = expression == "True";
            }
            else if (char.IsDigit(expression[0]) || expression[0] == '-')
            {
                value = decimal.Parse(expression, CultureInfo.InvariantCulture);
            }
            else
            {
                // This lookup is case-sensitive as well, so an identifier that differs from the
                // declared name only in letter case is not found, unlike in Visual Basic.
                value = environment.Find(expression).Value;
            }
            if (value == null || type.IsInstanceOfType(value))
            {
                return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }

    public class VisualBasicSettings
    {
        public System.Collections.Generic.ISet<VisualBasicImportReference> ImportReferences { get; } = new System.Collections.Generic.HashSet<VisualBasicImportReference>();
    }

    public class VisualBasicImportReference
    {
        public string Assembly { get; set; }

        public string Import { get; set; }
    }
}
