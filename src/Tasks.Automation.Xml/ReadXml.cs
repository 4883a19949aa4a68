using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Tasks.Automation.Common;

namespace Tasks.Automation.Xml
{
    /// <summary>
    /// Read Xml
    /// </summary>
    public class ReadXml : VIPNativeActivity
    {
        /// <summary>
        /// Xml FilePath
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> FilePath { get; set; }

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
            // File.Exists returns false for a null, empty or inaccessible path, so those cases
            // also end in the "File doesn't exists" exception.
            if (File.Exists(FilePath.Get(context)))
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.Load(FilePath.Get(context));
                }
                catch (Exception)
                {
                    Logger.LogMessage("Error occurred while loading Xml Document");
                    // Rethrowing with "throw;" keeps the original stack trace after the message is
                    // logged.
                    throw;
                }
                // Reached only when Load succeeded, so a malformed file never yields a partial
                // document.
                OutXmlDocument.Set(context, doc);
            }
            else
                throw new Exception("File doesn't exists");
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
