using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using global::CloudStack.SDK;
using Tasks.Automation.Common;

namespace Tasks.Automation.CloudStack
{

    /// <summary>
    /// Attaches a volume to a virtual machine. The reply is not kept, and the activity has no
    /// outputs.
    /// </summary>
    public class VolumeAttach : VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<global::CloudStack.SDK.Client> CluodStackClient { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> VM_ID { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> DeviceID { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ParameterKeyValues { get; set; }



        public override void ExecuteActivity(NativeActivityContext context)
        {
            Client client = CluodStackClient.Get(context);
            // Fails with a clear message here, before a request is built.
            if (client == null)
            {
                throw new Exception("ClockStack Client shouldn't be null");
            }

            AttachVolumeRequest request = new AttachVolumeRequest();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ParameterKeyValues.Get(context)))
            {
                parameters = HelperFunctions.GetDictionary(ParameterKeyValues.Get(context), ",", "=");
            }

            // Each pair is sent as an int when its value parses as one, otherwise as text.
            foreach (var pair in parameters)
            {
                int value = 0;
                if (int.TryParse(pair.Value, out value))
                {
                    request.SetParameterValue(pair.Key, value);
                }
                else
                {
                    request.SetParameterValue(pair.Key, pair.Value);
                }
            }

            // The machine and device ids are assigned after the free-form pairs have been applied.
            request.VirtualMachineId = VM_ID.Get(context);
            request.DeviceId = DeviceID.Get(context);
            client.AttachVolume(request);
        }
        public override void PreExecute(NativeActivityContext context)
        {

        }
        public override void PostExecute(NativeActivityContext context)
        {

        }           

    } 
}
