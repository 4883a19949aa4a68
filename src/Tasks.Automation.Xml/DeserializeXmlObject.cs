using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Tasks.Automation.Common;


namespace Tasks.Automation.Xml

{
    /// <summary>
    /// Deserialize XML file to object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DeserializeXmlObject<T> : VIPNativeActivity
    {
        /// <summary>
        /// Xml file path
        /// </summary>
        [Description("Xml file path to read and load object")]
        [Category("Input Properties")]
        [RequiredArgument]
        [OverloadGroup("Xml File")]
        public InArgument<string> XmlFilePath { get; set; }

        /// <summary>
        /// Xml paresd as string
        /// </summary>
        [Description("Xml content to load object")]
        [Category("Input Properties")]
        [RequiredArgument]
        [OverloadGroup("Xml Content")]
        public InArgument<string> Xml { get; set; }

        /// <summary>
        /// Deserialized output object
        /// </summary>
        [Description("Xml object to deserialize")]
        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<T> OutputObject { get; set; }

        /// <summary>
        /// Execute 
        /// </summary>
        /// <param name="context">Native Activity Context</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            string xmlContent = Xml.Get(context);
            // The content is used only when the file path is empty and the content is not. If both
            // are set, the file wins. If both are empty, the FileStream below throws.
            if (string.IsNullOrEmpty(XmlFilePath.Get(context)) && !string.IsNullOrEmpty(xmlContent))
            {
                using (StringReader reader = new StringReader(xmlContent))
                {
                    // XmlSerializer needs T to be public with a parameterless constructor.
                    // Malformed XML throws an InvalidOperationException.
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    // IgnoreWhitespace is false, so whitespace inside text content is kept.
                    OutputObject.Set(context, (T)serializer.Deserialize(XmlReader.Create(reader, new XmlReaderSettings() { IgnoreWhitespace = false })));
                }
                return;
            }

            // The file is opened read-only and closed once deserialization finishes.
            using (FileStream fs = new FileStream(XmlFilePath.Get(context), FileMode.Open, FileAccess.Read))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                OutputObject.Set(context, (T)serializer.Deserialize(XmlReader.Create(fs, new XmlReaderSettings() { IgnoreWhitespace = false })));
            }

        }

        /// <summary>
        /// PreExecute
        /// </summary>
        /// <param name="context"></param>
        public override void PreExecute(NativeActivityContext context)
        {

        }

        /// <summary>
        /// PostExecute
        /// </summary>
        /// <param name="context"></param>
        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
