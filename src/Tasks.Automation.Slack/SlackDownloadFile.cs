using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using Tasks.Automation.Common;
using Newtonsoft.Json;
namespace Tasks.Automation.Slack
{
    /// <summary>
    /// Shape of the file object returned by files.info. Newtonsoft matches names ignoring case, so
    /// Url_Private binds url_private.
    /// </summary>
    public class DownloadFile
    {
        public string Id { get; set; }
        public int Created { get; set; }
        public int Timestamp { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Mimetype { get; set; }
        public string Filetype { get; set; }
        public string Pretty_Type { get; set; }
        public string User { get; set; }
        public bool Editable { get; set; }
        public int Size { get; set; }
        public string Mode { get; set; }
        public bool Is_External { get; set; }
        public string External_Type { get; set; }
        public bool Is_Public { get; set; }
        public bool Public_Url_Shared { get; set; }
        public bool Display_As_Bot { get; set; }
        public string Username { get; set; }
        public string Url_Private { get; set; }
        public string Url_Private_Download { get; set; }
        public string Permalink { get; set; }
        public string Permalink_Public { get; set; }
        public string EditLink { get; set; }
        public string Preview { get; set; }
        public string Preview_Highlight { get; set; }
        public int Lines { get; set; }
        public int Lines_More { get; set; }
        public bool Preview_Is_Truncated { get; set; }
        public List<string> Channels { get; set; }
        public List<object> Groups { get; set; }
        public List<object> Ims { get; set; }
        public int Comments_Count { get; set; }
    }

    public class Paging
    {
        public int Count { get; set; }
        public int Total { get; set; }
        public int Page { get; set; }
        public int Pages { get; set; }
    }
    /// <summary>
    /// Top-level files.info reply. LocalFilePath is not read from the JSON; it is filled only after
    /// a successful download.
    /// </summary>
    public class SlackFileObject
    {
        public bool Ok { get; set; }
        public DownloadFile File { get; set; }
        public string Content { get; set; }
        public bool Is_Truncated { get; set; }
        public string Content_Highlight_Html { get; set; }
        public string Content_Highlight_Css { get; set; }
        public List<object> Comments { get; set; }
        public Paging Paging { get; set; }
        public string LocalFilePath { get; set; }
    }

    public class SlackDownloadFile : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Bot access token")]
        public InArgument<string> Token { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        [Description("file_id received in slack message")]
        public InArgument<string> FileId { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Folder where to download the file")]
        public InArgument<string> DestinationDirectory { get; set; }


        [RequiredArgument]
        [Category("Output Properties")]
        [Description("Output object with file details. LocalFilePath property gives full path to the file.")]
        public OutArgument<SlackFileObject> OutSlackFileObject { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var fileObject = DownloadFile(Token.Get(context), FileId.Get(context), DestinationDirectory.Get(context));
            OutSlackFileObject.Set(context, fileObject);
        }
        /// <summary>
        /// Returns null when the reply body is empty. When Ok is false or the file has no private
        /// URL, the object is returned with LocalFilePath null.
        /// </summary>
        public SlackFileObject DownloadFile(string slackKey, string fileId, string destinationDirectory)
        {
            HttpClient client = new HttpClient();            
            // The SlackApiURL setting must end with a slash, because "files.info" is appended
            // directly to it.
            string result = client.GetStringAsync(string.Format((ConfigurationManager.AppSettings["SlackApiURL"] ?? "https://slack.com/api/") + "files.info?token={0}&file={1}", slackKey, fileId)).Result;

            SlackFileObject fileObject = null;
            if (!string.IsNullOrEmpty(result))
            {
                fileObject = JsonConvert.DeserializeObject<SlackFileObject>(result);
                if (fileObject != null && fileObject.Ok)
                {
                    if (!string.IsNullOrEmpty(fileObject.File.Url_Private))
                    {
                        using (WebClient wClient = new WebClient())
                        {
                            // The private URL is fetched with the same token, sent as a bearer
                            // header.
                            wClient.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + slackKey);
                            // Only the last path segment of the Slack-supplied name is kept, so
                            // the file always lands directly in destinationDirectory.
                            fileObject.LocalFilePath = Path.Combine(destinationDirectory, GetLocalFileName(fileObject.File.Name));
                            wClient.DownloadFile(fileObject.File.Url_Private, fileObject.LocalFilePath);
                        }
                    }
                }
            }
            return fileObject;
        }

        private static string GetLocalFileName(string name)
        {
            // GetFileName drops any directory part: "../../a.txt" becomes "a.txt".
            var fileName = Path.GetFileName(name);
            // Names that leave nothing usable, such as "", "dir/", "." or "..", are rejected
            // rather than written to the folder itself or to its parent.
            if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
            {
                throw new InvalidDataException("Invalid file name: " + name);
            }
            return fileName;
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
