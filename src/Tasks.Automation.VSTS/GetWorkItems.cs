using Microsoft.VisualStudio.Services.Common;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using Tasks.Automation.Common;
using System.Linq;
using Microsoft.VisualStudio.Services.Client;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Runs either a saved query, found by its path, or a raw WIQL query. It then loads the chosen
    /// fields for every work item the query returns.
    /// </summary>
    public class GetWorkItems : VIPNativeActivity
    {
        public GetWorkItems() : base()
        {
            // Default field list. The names are split on commas and trimmed before use.
            this.FieldsToLoad = "System.Id, System.Title, System.State";

            BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection { get; set; }
               

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ProjectName { get; set; }
        
        [RequiredArgument]
        [Category("Input Properties")]
        [Description("System.Id, System.Title, System.State etc.")]
        public InArgument<string> FieldsToLoad { get; set; }

        /// <summary>
        /// QueryWiql and Query are alternatives through their overload groups. When Query is
        /// non-empty it takes precedence.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties"), OverloadGroup("Wiql Query")]
        [Description("Wiql query in format of " + @"SELECT [STATE], [TITLE] FROM WorkItems Where [Work Item Type] = 'Bug' and [System.State] = 'New'")]
        public InArgument<string> QueryWiql { get; set; }

        [RequiredArgument]
        [Category("Input Properties"), OverloadGroup("Query")]
        [Description("Query in format of - Shared Queries/Current Iteration/Open User Stories")]
        public InArgument<string> Query { get; set; }

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<List<WorkItem>> OutWorkItems { get; set; }

        /// <summary>
        /// Execute function for the activity
        /// </summary>
        /// <param name="context">NativeActivityContext: Provides access to environment data and properties 
        /// that you can use in an activity.  This context is only valid within the Execute method of the activity 
        /// and should never be cached.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // the connection caches its clients for later activities, so this one is not disposed here
            WorkItemTrackingHttpClient client = VssConnection.Get(context).GetClient<WorkItemTrackingHttpClient>();
            {

                WorkItemQueryResult workItemQueryResult = null;
                // An empty query path falls back to the WIQL text.
                if (!string.IsNullOrEmpty(Query.Get(context)))
                {
                    //get query based upon query path
                    QueryHierarchyItem query = client.GetQueryAsync(ProjectName.Get(context), Query.Get(context)).Result;
                    workItemQueryResult = client.QueryByIdAsync(query.Id).Result;
                }
                else
                {
                    //perform raw query
                    workItemQueryResult = client.QueryByWiqlAsync(new Wiql() { Query = QueryWiql.Get(context) }).Result;
                }

                // When the result is null, OutWorkItems is left unset.
                if (workItemQueryResult != null)
                {
                    //get work item ids (a tree or direct-links query names them in its relations, once per link)
                    List<int> workItemIds = new List<int>();
                    foreach (WorkItemReference workItemReference in workItemQueryResult.WorkItems ?? workItemQueryResult.WorkItemRelations.Select(link => link.Target))
                    {
                        // Each id is kept once, in first-seen order. Contains is a linear scan, so
                        // large link results cost quadratic time here.
                        if (!workItemIds.Contains(workItemReference.Id))
                            workItemIds.Add(workItemReference.Id);
                    }

                    List<string> fields = HelperFunctions.GetList(FieldsToLoad.Get(context), ",", true);
                    // Trimming lets "System.Id, System.Title" yield names without leading spaces.
                    fields = fields.Select(s => s.Trim()).ToList(); //trim spaces off array
                    //get work items loaded with Fields, at most 200 a request as the service allows
                    List<WorkItem> workItems = new List<WorkItem>();
                    // For example, 450 ids give requests of 200, 200 and 50. Zero ids send no
                    // request and give an empty list.
                    for (int i = 0; i < workItemIds.Count; i += 200)
                    {
                        // AsOf reads the field values as they were when the query ran.
                        workItems.AddRange(client.GetWorkItemsAsync(workItemIds.Skip(i).Take(200).ToArray(), fields, workItemQueryResult.AsOf).Result);
                    }


                    OutWorkItems.Set(context, workItems);
                }
            }
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
