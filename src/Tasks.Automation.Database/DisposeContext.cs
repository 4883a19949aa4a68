using System;
using System.Data;
using System.Data.Objects;
using System.Activities;
using System.ComponentModel;

#region Documentation
/**Activity :DisposeContext
Description  :Dispose ObjectContext
Input Parameters:
	[Mandatory] ObjectContext Type : Any ObjectContext
Output Parameter: None
Usage/Consumption: In case of loading objects into an ObjectContext, we can dispose the context after saving the data.
*/
#endregion
namespace Tasks.Automation.Database
{
    /// <summary>
    /// Dispose ObjectContext
    /// </summary>        
    public class DisposeContext<T> : Common.VIPNativeActivity
        where T : ObjectContext
    {
        [Category("Input Properties")]
        public InArgument<T> ObjectContext { get; set; }

        public DisposeContext()
        {
            this.BackgroundColorName = Common.BackgroundColors.Database;
        }

        /// <summary>
        /// The store connection is closed first if it is open, then the context is disposed. After
        /// this no later activity may use that context. A null context throws
        /// NullReferenceException.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            //Dispose Context
            if (ObjectContext.Get(context).Connection.State == ConnectionState.Open)
                ObjectContext.Get(context).Connection.Close();
            ObjectContext.Get(context).Dispose();
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
