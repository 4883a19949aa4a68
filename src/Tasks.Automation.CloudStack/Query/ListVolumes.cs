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
    /// Sends a caller-chosen command as a generic APIRequest and maps the reply as a volume
    /// listing.
    /// </summary>
    public class ListVolumes : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Client> CluodStackClient { get; set; }

        [Category("Input Properties")]
        public InArgument<string> Command { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> SupportsImpersonation { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ParameterKeyValues { get; set; }

        #region OutArguments

        [Category("Output Properties")]
        public OutArgument<string> CloudStackVersion { get; set; }

        [Category("Output Properties")]
        public OutArgument<int> VolumeCount { get; set; }

        [Category("Output Properties")]
        public OutArgument<List<Volume>> Volumes { get; set; }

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

            // The command name and the impersonation flag come from inputs, so the same activity
            // can send any command whose reply has the volume-listing shape.
            var request = new APIRequest(Command.Get(context), SupportsImpersonation.Get(context));

            Dictionary<string, string> parameterDict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ParameterKeyValues.Get(context)))
            {
                parameterDict = HelperFunctions.GetDictionary(ParameterKeyValues.Get(context), ",", "=");
            }
            // Values that parse as int are sent as numbers and all others as text. For example,
            // "page=2" sends 2 and "type=DATADISK" sends the string.
            foreach (var parameter in parameterDict)
            {
                var key = parameter.Key;
                var value = parameter.Value;

                int valueInt;
                if (int.TryParse(value, out valueInt))
                {
                    request.SetParameterValue(key, valueInt);
                    continue;
                }
                request.SetParameterValue(key, value);
            }
            Logger.LogMessage("Request Xml:", request.ToXML());
            ListVolumesResponse response = client.ListVolumes(request);
            
            // On a null response the outputs are left unset and only a log line is written.
            if (response != null)
            {
                CloudStackVersion.Set(context, response.CloudStackVersion);
                VolumeCount.Set(context, response.Count);

                if (response.Volume != null)
                {
                    Volumes.Set(context, response.Volume.ToList());
                }
                else
                {
                    
                    // A missing volume list becomes an empty list, so later steps need no null
                    // check.
                    Volumes.Set(context, new List<Volume>());
                }
            }
            else
            {
                Logger.LogMessage("List Volume Response is null");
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
