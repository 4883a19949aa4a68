// Stand-in for Windows Workflow Foundation 4: loading flows from XAML on Mono's System.Xaml.
// Mono hands a type converter no context, so a schema context gives each argument and expression type a converter that
// knows its own type: "[name]" becomes a VB identifier expression, any other text a literal.
using System.Activities.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using System.Xaml;
using System.Xaml.Schema;
using Microsoft.VisualBasic.Activities;

namespace System.Activities
{
    public class ArgumentValueConverter : TypeConverter
    {
        private readonly Type targetType;

        public ArgumentValueConverter() { }

        internal ArgumentValueConverter(Type targetType)
        {
            this.targetType = targetType;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) && targetType != null;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = (string)value;
            bool isExpression = text.StartsWith("[") && text.EndsWith("]");
            string expression = isExpression ? text.Substring(1, text.Length - 2) : null;
            Type definition = targetType.GetGenericTypeDefinition();
            Type valueType = targetType.GetGenericArguments()[0];
            if (definition == typeof(OutArgument<>) || definition == typeof(InOutArgument<>))
            {
                var argument = (Argument)Activator.CreateInstance(targetType);
                argument.Expression = (ActivityWithResult)Activator.CreateInstance(typeof(VisualBasicReference<>).MakeGenericType(valueType), expression ?? text);
                return argument;
            }
            ActivityWithResult result = isExpression
                ? (ActivityWithResult)Activator.CreateInstance(typeof(VisualBasicValue<>).MakeGenericType(valueType), expression)
                : (ActivityWithResult)Activator.CreateInstance(typeof(Literal<>).MakeGenericType(valueType), ParseLiteral(text, valueType));
            if (definition == typeof(InArgument<>))
            {
                var argument = (Argument)Activator.CreateInstance(targetType);
                argument.Expression = result;
                return argument;
            }
            return result;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object expression = value is Argument argument ? argument.Expression : value;
            if (expression == null)
            {
                return string.Empty;
            }
            if (expression.GetType().IsGenericType && expression.GetType().GetGenericTypeDefinition() == typeof(Literal<>))
            {
                object literalValue = expression.GetType().GetProperty("Value").GetValue(expression);
                return literalValue == null ? string.Empty : TypeDescriptor.GetConverter(literalValue.GetType()).ConvertToInvariantString(literalValue);
            }
            var text = expression.GetType().GetProperty("ExpressionText");
            if (text != null)
            {
                return "[" + text.GetValue(expression) + "]";
            }
            var variable = expression.GetType().GetProperty("Variable");
            if (variable != null)
            {
                return "[" + ((Variable)variable.GetValue(expression)).Name + "]";
            }
            throw new NotSupportedException("Cannot write " + expression.GetType().Name + " as text.");
        }

        private static object ParseLiteral(string text, Type type)
        {
            return type == typeof(string) || type == typeof(object) ? text : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }

    // Mono's XamlSchemaContext fails on WindowsBase's namespace definitions, also when WindowsBase loads after the context
    // has listed its namespaces, so each load gets a context over the assemblies loaded then, WindowsBase left out.
    internal class ActivityXamlSchemaContext : XamlSchemaContext
    {
        private ActivityXamlSchemaContext(IEnumerable<Assembly> referenceAssemblies) : base(referenceAssemblies) { }

        public static XamlSchemaContext Create()
        {
            return new ActivityXamlSchemaContext(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetName().Name != "WindowsBase").ToList());
        }

        // A clr-namespace type is resolved here, so that assemblies loaded after the context was made are found too;
        // a framework assembly named by its short name, as the designer writes it, is found in the GAC.
        protected override XamlType GetXamlType(string xamlNamespace, string name, params XamlType[] typeArguments)
        {
            Match clr = Regex.Match(xamlNamespace, @"^clr-namespace:([^;]*);assembly=(.+)$");
            if (clr.Success)
            {
                int arity = typeArguments == null ? 0 : typeArguments.Length;
                Type type = (Assembly.LoadWithPartialName(clr.Groups[2].Value) ?? Assembly.Load(clr.Groups[2].Value)).GetType(clr.Groups[1].Value + "." + name + (arity > 0 ? "`" + arity : ""));
                if (type != null)
                {
                    return GetXamlType(arity > 0 ? type.MakeGenericType(typeArguments.Select(t => t.UnderlyingType).ToArray()) : type);
                }
            }
            return base.GetXamlType(xamlNamespace, name, typeArguments);
        }

        public override XamlType GetXamlType(Type type)
        {
            if (type.IsGenericType && !type.IsGenericTypeDefinition && (typeof(Argument).IsAssignableFrom(type) || type.GetGenericTypeDefinition() == typeof(Activity<>)))
            {
                return new ExpressionXamlType(type, this);
            }
            return base.GetXamlType(type);
        }

        private class ExpressionXamlType : XamlType
        {
            public ExpressionXamlType(Type type, XamlSchemaContext context) : base(type, context) { }

            protected override XamlValueConverter<TypeConverter> LookupTypeConverter()
            {
                return new ExpressionConverter(UnderlyingType, this);
            }
        }

        private class ExpressionConverter : XamlValueConverter<TypeConverter>
        {
            private readonly Type type;

            public ExpressionConverter(Type type, XamlType targetType) : base(typeof(ArgumentValueConverter), targetType)
            {
                this.type = type;
            }

            protected override TypeConverter CreateInstance()
            {
                return new ArgumentValueConverter(type);
            }
        }
    }
}

namespace System.Activities.XamlIntegration
{
    /// <summary>
    /// Load here accepts only a TextReader or a file name. WF's ActivityXamlServices.Load also has
    /// overloads for a Stream, an XmlReader and a XamlReader.
    /// </summary>
    public static class ActivityXamlServices
    {

        public static Activity Load(TextReader textReader)
        {
            return ToActivity(LoadObject(textReader));
        }

        public static Activity Load(string fileName)
        {
            using (var reader = File.OpenText(fileName))
            {
                return Load(reader);
            }
        }

        internal static object LoadObject(TextReader textReader)
        {
            using (var reader = new XamlXmlReader(textReader, ActivityXamlSchemaContext.Create()))
            {
                return XamlServices.Load(reader);
            }
        }

        internal static Activity ToActivity(object root)
        {
            if (root is ActivityBuilder builder)
            {
                var dynamic = new DynamicActivity { Name = builder.Name };
                foreach (DynamicActivityProperty property in builder.Properties)
                {
                    dynamic.Properties.Add(property);
                }
                Activity implementation = builder.Implementation;
                dynamic.Implementation = () => implementation;
                return dynamic;
            }
            return (Activity)root;
        }

        public static XamlWriter CreateBuilderWriter(XamlWriter innerWriter)
        {
            return new XamlBuilderWriter(innerWriter);
        }
    }
}
