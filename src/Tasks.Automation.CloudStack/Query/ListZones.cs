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
    /// Lists zones and returns the server version, the count and the zones as outputs.
    /// </summary>
    public class ListZones : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Client> CluodStackClient { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> Available { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> ShowCapacities { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ParameterKeyValues { get; set; }
        
        #region OutArguments

        [Category("Output Properties")]
        public OutArgument<string> CloudStackVersion { get; set; }

        [Category("Output Properties")]
        public OutArgument<int> ZoneCount { get; set; }


        [Category("Output Properties")]
        public OutArgument<List<Zone>> Zones { get; set; }

        #endregion

        /// <summary>
        /// Perform custom activity execution within this method
        /// </summary>
        /// <param name="context"></param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var client = CluodStackClient.Get(context);

            // Fails with a clear message here, before a request is built.
            if (client == null)
            {
                throw new Exception("ClockStack Client shouldn't be null");
            }

            var request = new ListZonesRequest();

            // A null or empty ParameterKeyValues adds no parameters. Otherwise pairs are split on
            // "," and key from value on "=".
            Dictionary<string, string> parameterDict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ParameterKeyValues.Get(context)))
            {
                parameterDict = HelperFunctions.GetDictionary(ParameterKeyValues.Get(context), ",", "=");
            }
            foreach (var parameter in parameterDict)
            {
                var key = parameter.Key;
                var value = parameter.Value;

                int valueInt;
                // Values that parse as int are sent as numbers and all others as text.
                if (int.TryParse(value, out valueInt))
                {
                    request.SetParameterValue(key, valueInt);
                    continue;
                }
                request.SetParameterValue(key, value);
            }
            // Both flags are set after the free-form pairs. An unbound argument reads as false, so
            // both flags are always sent.
            request.Available = Available.Get(context);
            request.ShowCapacities = ShowCapacities.Get(context);
            Logger.LogMessage("Request Xml:", request.ToXML());
            ListZonesResponse response = client.ListZones(request);
            
            // On a null response the outputs are left unset and only a log line is written.
            if (response != null)
            {
                CloudStackVersion.Set(context, response.CloudStackVersion);
                ZoneCount.Set(context, response.Count);

                if (response.Zone != null)
                {
                    Zones.Set(context, response.Zone.ToList());
                }
                else
                {
                    
                    // A missing zone list becomes an empty list, so later steps need no null
                    // check.
                    Zones.Set(context, new List<Zone>());
                }
            }
            else
            {
                Logger.LogMessage("List Zones Response is null");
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
