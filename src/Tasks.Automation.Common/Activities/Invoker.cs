using System.Activities;
using Microsoft.CSharp.RuntimeBinder;

namespace Tasks.Automation.Common
{
    public class Invoker : VIPNativeActivity
    {

        public InArgument Expression { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {

        }

        /// <summary>
        /// This empty override skips the base reflection over public properties, so Expression is
        /// never registered with the runtime.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
