#region

using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CloudStack.SDK;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.CloudStack
{
    /// <summary>
    /// Lists templates through the given CloudStack client, with a template filter, a zone and
    /// optional extra request parameters.
    /// </summary>
    public class ListTemplates : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Client> CluodStackClient { get; set; }

        [Category("Input Properties")]
        public InArgument<string> TemplateFilter { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ZoneId { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ParameterKeyValues { get; set; }

        #region OutArguments

        [Category("Output Properties")]
        public OutArgument<string> CloudStackVersion { get; set; }

        [Category("Output Properties")]
        public OutArgument<int> TemplateCount { get; set; }

        [Category("Output Properties")]
        public OutArgument<List<Template>> Templates { get; set; }

        #endregion

        /// <summary>
        /// Perform custom activity execution within this method
        /// </summary>
        /// <param name="context"></param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var client = CluodStackClient.Get(context);

            // Checked here as well as by RequiredArgument, because a bound expression can still
            // yield null at run time.
            if (client == null)
            {
                throw new Exception("ClockStack Client shouldn't be null");
            }

            var request = new ListTemplatesRequest();

            Dictionary<string, string> parameterDict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ParameterKeyValues.Get(context)))
            {
                // Pairs are given as key=value separated by commas, for example
                // "page=1,keyword=web". A null or empty string adds no parameters.
                parameterDict = HelperFunctions.GetDictionary(ParameterKeyValues.Get(context), ",", "=");
            }
            foreach (var parameter in parameterDict)
            {
                var key = parameter.Key;
                var value = parameter.Value;

                int valueInt;
                // Values that parse as int are sent as numbers, all others as strings: "50" and
                // "-3" become ints, while "3000000000" and "true" stay strings.
                if (int.TryParse(value, out valueInt))
                {
                    request.SetParameterValue(key, valueInt);
                    continue;
                }
                request.SetParameterValue(key, value);
            }
            // ZoneId and TemplateFilter are assigned after the free-form parameters have been
            // applied.
            request.ZoneId = ZoneId.Get(context);
            request.TemplateFilter = TemplateFilter.Get(context);
            Logger.LogMessage("Request Xml:", request.ToXML());
            ListTemplatesResponse response = client.ListTemplates(request);

            // On a null response only a log line is written, and no output is set.
            if (response != null)
            {
                CloudStackVersion.Set(context, response.CloudStackVersion);
                // The count comes from the response, not from the length of the returned list.
                TemplateCount.Set(context, response.Count);

                if (response.Template != null)
                {
                    Templates.Set(context, response.Template.ToList());
                }
                else
                {

                    // An empty list rather than null, so later steps can iterate without checking.
                    Templates.Set(context, new List<Template>());
                }
            }
            else
            {
                Logger.LogMessage("List Templates Response is null");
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
