using DocuWare.Platform.ServerClient;
using DocuWare.Services.Http;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Lists the organization's file cabinets and picks out a default basket.
    /// </summary>
    public class GetFileCabinets : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Organization> DocuWareOrganization  { get; set; }

        [Category("Output Properties")]
        public OutArgument<List<FileCabinet>> OutFileCabinets { get; set; }

        [Category("Output Properties")]
        public OutArgument<FileCabinet> DefaultWebBasket { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var fileCabinets = DocuWareOrganization.Get(context).GetFileCabinetsFromFilecabinetsRelation();

            OutFileCabinets.Set(context, fileCabinets.FileCabinet);
            // The output list includes baskets, because the basket is chosen from it. This takes
            // the first basket in list order and sets null when there is none.
            DefaultWebBasket.Set(context, fileCabinets.FileCabinet
                                    .FirstOrDefault(x => x.IsBasket));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
