using System.Activities;
using System.ComponentModel;
using DocuWare.Platform.ServerClient;
using DocuWare.Services.Http;

using System.IO;
using System.Net.Http;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Uploads one local file to a file cabinet, with optional index values.
    /// </summary>
    public class UploadDocument : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> FilePath { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<FileCabinet> FileCabinet  { get; set; }

        [Category("Input Properties")]
        public InArgument<string> IndexFieldPropertiesCommaSeparated { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The input string is split using "," and ":" as separators.
            var indexDictionary = HelperFunctions.GetDictionary(IndexFieldPropertiesCommaSeparated.Get(context), ",", ":");

            var indexFieldsToUpload = new System.Collections.Generic.List<DocumentIndexField>();

            foreach (var pair in indexDictionary)
            {
                // Each pair becomes one index field, named by the key.
                indexFieldsToUpload.Add(DocumentIndexField.Create(pair.Key, pair.Value));
            }

            // FileInfo throws on a null or empty path.
            FileCabinet.Get(context).EasyUploadSingleDocument(new FileInfo(FilePath.Get(context)), indexFieldsToUpload.ToArray());
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
