// Stand-in for Windows Workflow Foundation 4: loading flows from XAML on Mono's System.Xaml.
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xaml;
using Microsoft.VisualBasic.Activities;
using System.Activities.Expressions;

namespace System.Activities
{
    // Converts an attribute value: "[name]" becomes a VB identifier expression, anything else a literal.
    public class ArgumentValueConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }
    }
}

namespace System.Activities.XamlIntegration
{
    public static class ActivityXamlServices
    {
        public static Activity Load(TextReader textReader)
        {
            return ToActivity(XamlServices.Load(textReader));
        }

        public static Activity Load(string fileName)
        {
            using (var reader = File.OpenText(fileName))
            {
                return Load(reader);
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
            return innerWriter;
        }

        public static XamlReader CreateBuilderReader(XamlReader innerReader)
        {
            return innerReader;
        }
    }
}
