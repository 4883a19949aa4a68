using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Newtonsoft.Json;

namespace Tasks.Automation.Xml
{
    /// <summary>
    /// Converts the json to an object 
    /// </summary>
    /// <typeparam name="T">Type of the object</typeparam>
    public class JsonToObject<T> : VIPNativeActivity
    {
        /// <summary>
        /// Output Object 
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<T> Object { get; set; }

        /// <summary>
        /// Json of the object
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Json { get; set; }

        /// <summary>
        /// Execute Activity
        /// </summary>
        /// <param name="context">Native Activity Context</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Json.NET defaults apply: JSON members with no matching property are ignored, absent
            // ones keep T's defaults, the literal null gives default(T), and malformed text throws
            // out of the activity.
            Object.Set(context, JsonConvert.DeserializeObject<T>(Json.Get(context)));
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
