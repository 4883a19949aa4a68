#region

using System;
using System.Activities;
using System.Collections.Generic;
using CloudStack.SDK;
using System.Linq;


using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.CloudStack
{
    /// <summary>
    /// Lists security groups through the given CloudStack client, with optional extra request
    /// parameters.
    /// </summary>
    public class ListSecurityGroups : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<Client> CluodStackClient { get; set; }

        public InArgument<string>  ParameterKeyValues { get; set; }

        #region OutArguments

        public OutArgument<string> CloudStackVersion { get; set; }

        public OutArgument<int> SecurityGroupCount { get; set; }

        public OutArgument<List<SecurityGroup>> SecurityGroups { get; set; }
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

            var request = new ListSecurityGroupsRequest();

            Dictionary<string, string> parameterDict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ParameterKeyValues.Get(context)))
            {
                // Pairs are given as key=value separated by commas. A null or empty string adds no
                // parameters.
                parameterDict = HelperFunctions.GetDictionary(ParameterKeyValues.Get(context), ",", "=");
            }
            foreach (var parameter in parameterDict)
            {
                var key = parameter.Key;
                var value = parameter.Value;

                int valueInt;
                // Values that parse as int are sent as numbers, all others as strings: "10" and
                // "-1" become ints, while "3000000000" stays a string.
                if (int.TryParse(value, out valueInt))
                {
                    request.SetParameterValue(key, valueInt);
                    continue;
                }
                request.SetParameterValue(key, value);
            }
            Logger.LogMessage("Request Xml:", request.ToXML());
            ListSecurityGroupsResponse response = client.ListSecurityGroups(request);
            
            // On a null response only a log line is written, and no output is set.
            if (response != null)
            {
                CloudStackVersion.Set(context, response.CloudStackVersion);
                // The count comes from the response, not from the length of the returned list.
                SecurityGroupCount.Set(context, response.Count);
                
                if (response.SecurityGroup != null)
                {
                    SecurityGroups.Set(context, response.SecurityGroup.ToList());
                }
                else
                {
                    
                  // An empty list rather than null, so later steps can iterate without checking.
                  SecurityGroups.Set(context, new List<SecurityGroup>());
                }
            }
            else
            {
                Logger.LogMessage("List Security Groups Response is null");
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
