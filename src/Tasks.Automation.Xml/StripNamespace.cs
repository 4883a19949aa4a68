using System.Activities;
using System.ComponentModel;
using System.Xml;
using Tasks.Automation.Common;

namespace Tasks.Automation.Xml
{
    /// <summary>
    /// StripNamespace
    /// </summary>
    public class StripNamespace : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<XmlDocument> XmlDoc { get; set; }

        /// <summary>
        /// Xml Document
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
            // Goes through the InnerXml text, so the output is a new XmlDocument and the input
            // document is not changed. A null input throws here. XmlNamespaceStripper describes
            // what is removed.
            OutXmlDocument.Set(context, XmlNamespaceStripper.StripNamespace(XmlDoc.Get(context).InnerXml));
        }

        /// <summary>
        /// PreExecute
        /// </summary>
        /// <param name="context"></param>
        public  override void PreExecute(NativeActivityContext context)
        {
          
        }

        /// <summary>
        /// PostExecute
        /// </summary>
        /// <param name="context">Native Activity Context</param>
        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
