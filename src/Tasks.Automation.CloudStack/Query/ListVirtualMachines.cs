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
    /// Lists virtual machines through the CloudStack client and returns the server version, the
    /// count and the machines as outputs.
    /// </summary>
    public class ListVirtualMachines : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Client> CluodStackClient { get; set; }


        [Category("Input Properties")]
        public InArgument<string> RequestId { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ParameterKeyValues { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ZoneId {get; set;}

        #region OutArguments

        [Category("Output Properties")]
        public OutArgument<string> CloudStackVersion { get; set; }

        [Category("Output Properties")]
        public OutArgument<int> VitualMachineCount { get; set; }

        [Category("Output Properties")]
        public OutArgument<List<VirtualMachine>> VitualMachines { get; set; }

        #endregion

        /// <summary>
        /// Perform custom activity execution within this method
        /// </summary>
        /// <param name="context"></param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var client = CluodStackClient.Get(context);

            // Starts empty, so a null or empty ParameterKeyValues sends no extra parameters.
            // Otherwise the string is split into pairs on "," and each pair into key and value on
            // "=".
            Dictionary<string, string> parameterDict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ParameterKeyValues.Get(context)))
            {
                parameterDict = HelperFunctions.GetDictionary(ParameterKeyValues.Get(context), ",", "=");
            }
            var request = new ListVirtualMachinesRequest();
            request.Id = RequestId.Get(context);

            foreach (var parameter in parameterDict)
            {
                var key = parameter.Key;
                var value = parameter.Value;

                int valueInt;
                // Values that parse as int are sent as numbers and all others as text. For
                // example, "page=2" sends the int 2 and "state=Running" sends the string.
                if (int.TryParse(value, out valueInt))
                {
                    request.SetParameterValue(key, valueInt);
                    continue;
                }
                request.SetParameterValue(key, value);
            }
            // ZoneId is assigned after the free-form pairs have been applied, and Id before them.
            request.ZoneId = ZoneId.Get(context);

            Logger.LogMessage("Request Xml:", request.ToXML());
            ListVirtualMachinesResponse response = client.ListVirtualMachines(request);

            // On a null response the outputs are left unset and only a log line is written.
            if (response != null)
            {
                CloudStackVersion.Set(context, response.CloudStackVersion);
                VitualMachineCount.Set(context, response.Count);
                if (response.VirtualMachine != null)
                {
                    VitualMachines.Set(context, response.VirtualMachine.ToList());
                }
                else
                {

                    // A missing machine list becomes an empty list, so later steps can iterate
                    // without a null check.
                    VitualMachines.Set(context, new List<VirtualMachine>());
                }
            }
            else
            {
                Logger.LogMessage("List Virtual Machine Response is null");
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
