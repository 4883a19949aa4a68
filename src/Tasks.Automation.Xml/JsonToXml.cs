using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Newtonsoft.Json;
using System.Xml;

namespace Tasks.Automation.Xml
{
    /// <summary>
    /// Converts the json to XML document
    /// </summary>
    public class JsonToXml : VIPNativeActivity
    {
        /// <summary>
        /// Json to be converted to an XML document
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Json { get; set; }


        /// <summary>
        /// If converting a Json with an array in it
        /// a root element is required so all data is
        /// converted, if nothing  is passed here ,
        /// only the first element of the array is converted to Xml
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> RootElementName { get; set; }

        /// <summary>
        /// Writes the Array attribute if it is an array
        /// <example>for example</example>
        /// <code>&lt;root json:Array="true"&gt;
        /// &lt;Id&gt;&lt;/Id&gt;&lt;/root&gt;</code>
        /// </summary>
        [Category("Input Properties")]
        public InArgument<bool> WriteArrayAttribute { get; set; }


        /// <summary>
        /// Output XML document
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<XmlDocument> OutXmlDocument { get; set; }


        /// <summary>
        /// Execute Activity
        /// </summary>
        /// <param name="context">Native Activity Context</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            XmlDocument outputDoc = null;

            
            // Null and empty names both take the overload without a root, so WriteArrayAttribute
            // is read only when a root name is given.
            if (!string.IsNullOrEmpty(RootElementName.Get(context)))
            {
                // The given name becomes the wrapping root element, so JSON with several top-level
                // properties or an array still yields one document.
                outputDoc = JsonConvert.DeserializeXmlNode(Json.Get(context), RootElementName.Get(context), WriteArrayAttribute.Get(context));
            }
            else
            {
                // No wrapping element is added here, so the JSON itself must supply a single root.
                outputDoc = JsonConvert.DeserializeXmlNode(Json.Get(context));
            }
            // Set only after conversion succeeds; a parse failure propagates and leaves
            // OutXmlDocument unassigned.
            OutXmlDocument.Set(context, outputDoc);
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
