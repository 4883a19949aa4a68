using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Newtonsoft.Json;

namespace Tasks.Automation.Xml
{
    /// <summary>
    /// Converts the object to json
    /// </summary>
    /// <typeparam name="T">Type of the object</typeparam>
    public class ObjectToJson<T> : VIPNativeActivity
    {
        /// <summary>
        /// Object to be converted to Json
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<T> Object { get; set; }

        /// <summary>
        /// Output  Json of the object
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
            // Output is always indented, unlike XmlToJson where the caller chooses. A null object
            // gives the text null, and a reference loop in the object graph throws, since
            // Json.NET's default loop handling is Error.
            Json.Set(context, JsonConvert.SerializeObject(Object.Get(context), Formatting.Indented));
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
