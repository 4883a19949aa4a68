using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Tasks.Automation.Common;


namespace Tasks.Automation.Xml

{
    /// <summary>
    /// Xml Serialize Object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SerializeXmlObject<T> : VIPNativeActivity
    {
        /// <summary>
        /// Output xml file path
        /// </summary>
        [Description("Output xml file path")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> XmlFilePath { get; set; }

        /// <summary>
        /// Xml serializable object
        /// </summary>
        [Description("Xml serializable object")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<T> ObjectToSerialize { get; set; }
        

        /// <summary>
        /// Serilaize Object 
        /// </summary>
        /// <param name="context">Native Activity Context</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            
            // Built before the file is opened, so a T that XmlSerializer cannot handle (not
            // public, no parameterless constructor) throws without touching the file.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Creates the file or overwrites it. If serialization then fails, the file is left
            // truncated or partly written.
            using (TextWriter writer = new StreamWriter(XmlFilePath.Get(context)))
            {
                serializer.Serialize(writer, ObjectToSerialize.Get(context));
                writer.Close();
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
