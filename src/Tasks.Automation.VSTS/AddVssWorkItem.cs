#region

using System.Activities;
using Tasks.Automation.Common;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;
using Microsoft.VisualStudio.Services.WebApi;
using System.Collections.Generic;
using TFS = Microsoft.TeamFoundation.WorkItemTracking.WebApi;
using TFM = Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models;
using System.ComponentModel;

#endregion

namespace Tasks.Automation.VSTS {
    /// <summary>
    /// Creates one work item of WorkItemType in ProjectName from the FieldsValues patch and returns
    /// it through OutWorkItem.
    /// </summary>
    public class AddVssWorkItem : VIPNativeActivity {
        #region Input Parameters

        /// <summary>
        ///     Connection
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection {
            get; set;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ProjectName {
            get; set;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Bug, User Story")]
        public InArgument<string> WorkItemType {
            get; set;
        }
         
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<List<JsonPatchOperation>> FieldsValues {
            get; set;
        }
        #endregion

        #region Output Parameters
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<TFM.WorkItem> OutWorkItem {
            get; set;
        }
        #endregion

        public AddVssWorkItem()
        {
            BackgroundColorName = BackgroundColors.LightBlue;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var con = VssConnection.Get(context);
            TFS.WorkItemTrackingHttpClient witTrackingHttpClient = con.GetClient<TFS.WorkItemTrackingHttpClient>();

            // Operations are copied in list order, which is the order the patch is applied. A null
            // FieldsValues throws in the loop below, before any request is sent.
            JsonPatchDocument document = new JsonPatchDocument();

            //Fill fields data
            foreach (JsonPatchOperation field in FieldsValues.Get(context))
            {
                document.Add(field);
            }
            
            // Blocks until the server returns the created item. A failed request surfaces here as
            // an AggregateException, so OutWorkItem is never set.
            TFM.WorkItem workItem = witTrackingHttpClient.CreateWorkItemAsync(document, ProjectName.Get(context), WorkItemType.Get(context)).Result;
            OutWorkItem.Set(context, workItem);
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
