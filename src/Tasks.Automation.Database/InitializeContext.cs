using System;
using System.Activities;
using System.Data.Objects;
using System.ComponentModel;

#region Documentation
/**Activity : InitializeContext
Description : Generic Activity to Initialize Context having one single parameter "connectionString".
If EDM.cs file is created manually or is regenerated after removing the parameterless constructor,use this activity.
This will create instance of context with connectionString as a parameter just like the parameterless constructor would work.
Input Parameters:
	[Optional]ConnectionString	Type : string
Output Parameters:
	ObjectContext		Type: T
*/
#endregion
namespace Tasks.Automation.Database
{
    /// <summary>
    /// Initializes Context taking only one argument i.e. Connection String.
    /// Use this if EDM.cs has removed its parameterless constructor.
    /// </summary>
    public class InitializeContext<T> : Common.VIPNativeActivity
        where T : ObjectContext
    {

        public InArgument<string> ConnectionString { get; set; }
        public OutArgument<T> ObjectContext { get; set; }

        public InitializeContext()
        {
            this.BackgroundColorName = Common.BackgroundColors.Database;
        }

        /// <summary>
        /// T must have a public constructor taking exactly one string. Otherwise GetConstructor
        /// returns null and the Invoke call throws NullReferenceException. A null ConnectionString
        /// is passed to that constructor unchanged.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            //initialize context

            var objectContext = (T)typeof(T).GetConstructor(new Type[] { typeof(string) })
                                            .Invoke(new object[] { ConnectionString.Get(context) });

            // The workflow owns the new context from here and should release it, for example with
            // DisposeContext.
            ObjectContext.Set(context, objectContext);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
