using System;
using System.Activities;
using System.Data.Objects;
using System.ComponentModel;

#region Documentation
/**Activity :SaveContextChanges
Description : Save all the Changes made in the ObjectContext
Input Parameters: 
	[Mandatory] ObjectContext	Type : T, where T is [ Type ObjectContext]
Output Parameters
	ChangeCount		rows that r modified
*/
#endregion
namespace Tasks.Automation.Database
{
    /// <summary>
    /// Save all the Changes made in the ObjectContext
    /// </summary>    
    public class SaveContextChanges<T> : Common.VIPNativeActivity
        where T : ObjectContext
    {
        public InArgument<T> ObjectContext { get; set; }
        public OutArgument<int> ChangeCount { get; set; }

        public SaveContextChanges()
        {
            this.BackgroundColorName = Common.BackgroundColors.Database;
        }

        /// <summary>
        /// With AcceptAllChangesAfterSave, saved entries return to Unchanged, so running again
        /// saves nothing until new edits are made. ChangeCount is the number of added, modified or
        /// deleted entries written: 2 edits and 1 insert give 3. A null context throws
        /// NullReferenceException.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            //Save Changes on ObjectContext ,that has been over written.
            var changeCount = ObjectContext.Get(context).SaveChanges(SaveOptions.AcceptAllChangesAfterSave);
            ChangeCount.Set(context, changeCount);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
