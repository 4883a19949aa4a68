using System;
using System.Linq;
using System.Collections.Generic;
using System.Activities;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.ComponentModel;

#region Documentation
/**Activity : LoadEntity
Description : Generic Activity to Load Entity(Class) of any type.
Input Parameters:
	[Mandatory] ObjectContext	Type : T,  where T is [ObjectContext]
	[Mandatory] Query			Type : string
	[Optional] Parameters		Type : object []
Output Parameters:
	[Optinal]	OutEntitySet	Type: List of U
	
Dual OutParams:
//enables to project the List from OutParam to a Flow Variable, using Visual Activity Designer.
OutEntitySetIEnumerable which returns IEnumerable or OutEntitySet
Usage/Consumption: To Load Database Tables using ObjectContext it is advised to avoid parameterless constructor.
eg: Load All
context = new T(sc.ConnectionString);
query= "Collections" , if entity classname is not the same as EntitySet property name
query= "T.Collections"

var c = context.ExecuteStoreQuery<U>(query, typeof(U).Name, MergeOption.PreserveChanges);
*/
#endregion
namespace Tasks.Automation.Database
{
    /// <summary>
    /// Load Entities into List.
    /// </summary>
    public class LoadEntity<T,U> : Common.VIPNativeActivity
        where T : ObjectContext
        where U : EntityObject, new()
    {
        [Category("Input Properties")]
        public InArgument<T> ObjectContext { get; set; }
        [Category("Input Properties")]
        public InArgument<string> Query { get; set; }
        [Category("Input Properties")]
        public InArgument<Object[]> Parameters { get; set; }
        [Category("Output Properties")]
        public OutArgument<List<U>> OutEntitySet { get; set; }
        public OutArgument<IEnumerable<U>> OutEntitySetIEnumerable { get; set; }

        public LoadEntity()
        {
            this.BackgroundColorName = Common.BackgroundColors.Database;
        }

        /// <summary>
        /// Runs store SQL and materializes U entities into the entity set named after U's class
        /// name. For U = Customer, the context needs an entity set called "Customer".
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            ObjectResult<U> entitySet =null;
            // The instance is used only to read U's type name.
            U objectOfTypeU = new U();

            // Null Parameters selects the overload without parameters. An empty array still takes
            // the parameterized overload.
            if (Parameters.Get(context) != null)
                entitySet = ObjectContext.Get(context).ExecuteStoreQuery<U>(Query.Get(context),
                                                                            objectOfTypeU.GetType().Name,
                                                                            System.Data.Objects.MergeOption.PreserveChanges,
                                                                            Parameters.Get(context));
            else
                entitySet = ObjectContext.Get(context).ExecuteStoreQuery<U>(Query.Get(context),
                                                                            objectOfTypeU.GetType().Name,
                                                                            System.Data.Objects.MergeOption.PreserveChanges);

            // When no result comes back, both outputs are left unset.
            if (entitySet != null)
            {                
                // An ObjectResult can be enumerated only once, so it is copied to a list and both
                // outputs share that same list.
                List<U> entities = entitySet.ToList();
                OutEntitySetIEnumerable.Set(context, entities.AsEnumerable());
                OutEntitySet.Set(context, entities);
            }
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
