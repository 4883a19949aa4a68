// Stand-in for ObjectDumper (not served): writes an object's public properties, one per line.
using System.Linq;
using System.Text;

namespace ObjectDumper
{
    public static class ObjectDumper
    {
        public static string Write(object element)
        {
            if (element == null)
            {
                return "null";
            }
            var text = new StringBuilder(element.GetType().FullName).AppendLine();
            foreach (var property in element.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
            {
                object value;
                try
                {
                    value = property.GetValue(element);
                }
                catch (System.Exception ex)
                {
                    value = ex.GetType().Name;
                }
                text.Append("  ").Append(property.Name).Append(": ").Append(value).AppendLine();
            }
            return text.ToString();
        }
    }
}
