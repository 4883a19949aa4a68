using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Newtonsoft.Json;
using System.Xml;

namespace Tasks.Automation.Xml
{
    /// <summary>
    /// Xml to Json
    /// </summary>
    public class XmlToJson : VIPNativeActivity
    {
        /// <summary>
        /// Xml to be converted to an Json
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<XmlDocument> XmlDocument { get; set; }


        /// <summary>
        /// Json with intend 
        /// </summary>
        [Category("Input Properties")]
        public InArgument<bool> IntendJson { get; set; }

        /// <summary>
        /// Output Json
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<string> Json { get; set; }

        /// <summary>
        /// Execute Activity
        /// </summary>
        /// <param name="context">Native Activity Context</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // A null document sets no Json output and only logs, so no exception reaches the
            // workflow.
            if (XmlDocument.Get(context) != null)
            {
                Newtonsoft.Json.Formatting format = Newtonsoft.Json.Formatting.None;
                if (IntendJson.Get(context))
                {
                    format = Newtonsoft.Json.Formatting.Indented;
                }
                // Json.NET maps the root element to a top-level property, attributes to @-prefixed
                // names, and repeated sibling elements to arrays. A single child stays an object,
                // so the JSON shape depends on how many elements there are.
                Json.Set(context, JsonConvert.SerializeXmlNode(XmlDocument.Get(context), format));
            }
            else
            {
                Logger.LogMessage("Xml document is empty");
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
