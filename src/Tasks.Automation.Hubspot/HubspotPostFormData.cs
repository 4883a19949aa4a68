using System;
using System.Activities;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using Tasks.Automation.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Web;

namespace Tasks.Automation.Hubspot
{
    /// <summary>
    /// Posts form fields to the HubSpot Forms API. A failed body write or an HTTP error status is
    /// reported through IsSuccessful and Message; other exceptions propagate.
    /// </summary>
    public class HubspotPostFormData : VIPNativeActivity
    {
        #region Class Variables and Objects

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> PortalID { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> FormID { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Dictionary<string, string>> FormKeyValue { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> HubSpotUTK { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> IPAddress { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> PageTitle { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> PageURL { get; set; }

        [Category("Output Properties")]
        public OutArgument<string> Message { get; set; }

        [Category("Output Properties")]
        public OutArgument<bool> IsSuccessful { get; set; }
        #endregion

        #region Class Events, Delegates and Enums
        #endregion

        #region Class Constructors, Destructors and Overloaded Operators
        /// <summary>
        /// Initializes a new instnace of the HubspotPostFormData class.
        /// </summary>
        public HubspotPostFormData()
        {
            // Set the background color for the visual designer.
            this.BackgroundColorName = BackgroundColors.Default;
        }
        #endregion

        #region Class Public Methods

        /// <summary>
        /// Used to execute the Activity main code.
        /// </summary>
        /// <param name="context">Required. The NativeActivityContext passed from the main workflow.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            int intPortalID = this.PortalID.Get(context);
            string strFormID = this.FormID.Get(context);
            Dictionary<string, string> dictFormValues = this.FormKeyValue.Get(context);
            string strHubSpotUTK = this.HubSpotUTK.Get(context);
            string strIPAddress = this.IPAddress.Get(context);
            string strPageTitle = this.PageTitle.Get(context);
            string strPageURL = this.PageURL.Get(context);
            string strMessage = string.Empty;
            bool blnIsSuccessful = false;

            // Message receives HubSpot's response body on success, or the error text on failure.
            blnIsSuccessful = Post_To_HubSpot_FormsAPI(intPortalID, strFormID, dictFormValues, strHubSpotUTK, strIPAddress, strPageTitle, strPageURL, ref strMessage);

            this.Message.Set(context, strMessage);
            this.IsSuccessful.Set(context, blnIsSuccessful);
        }  // End of the ExecuteActivity method.

        /// <summary>
        /// Custom code execution for after the main ExecuteActivity method has completed.
        /// </summary>
        /// <param name="context">Required. The NativeActivityContext passed from the main workflow.</param>
        public override void PostExecute(NativeActivityContext context)
        {
        }  // End of the PostExecute method

        /// <summary>
        /// Custom code execution that runs before the main ExecuteActivity method.
        /// </summary>
        /// <param name="context">Required. The NativeActivityContext passed from the main workflow.</param>
        public override void PreExecute(NativeActivityContext context)
        {
        }  // End of the PreExecute method

        public bool Post_To_HubSpot_FormsAPI(int intPortalID, string strFormGUID, Dictionary<string, string> dictFormValues, string strHubSpotUTK, string strIpAddress, string strPageTitle, string strPageURL, ref string strMessage)
        {
            // The base URL comes from the HubSpotFormsURL app setting, with a fallback to the
            // public host. Portal 123 and form "abc" give the path "/uploads/form/v2/123/abc".
            string strURL = string.Format((ConfigurationManager.AppSettings["HubSpotFormsURL"] ?? "https://forms.hubspot.com") + "/uploads/form/v2/{0}/{1}", intPortalID, strFormGUID);

            // The visitor context is sent as one JSON object in the hs_context form field.
            Dictionary<string, string> objHubSpotContext = new Dictionary<string, string>()
            {
                { "hutk", strHubSpotUTK },
                { "ipAddress", strIpAddress },
                { "pageUrl", strPageURL },
                { "pageName", strPageTitle }
            };

            string strPostJSON = JsonConvert.SerializeObject(objHubSpotContext, Newtonsoft.Json.Formatting.Indented);

            string strData = "";
            // Only values are URL-encoded; keys are appended as they are. Every pair ends with
            // '&', so hs_context always closes the body. Example: {name: "A B"} gives
            // "name=A+B&hs_context=...".
            foreach (KeyValuePair<string, string> objItem in dictFormValues)
            {
                strData += objItem.Key + "=" + HttpUtility.UrlEncode(objItem.Value) + "&";
            }

            strData += "hs_context=" + HttpUtility.UrlEncode(strPostJSON);

            HttpWebRequest objWebRequest = (HttpWebRequest)WebRequest.Create(strURL);

            objWebRequest.Method = "POST";
            objWebRequest.ContentType = "application/x-www-form-urlencoded";
            objWebRequest.ContentLength = strData.Length;
            // The connection is closed after this single request.
            objWebRequest.KeepAlive = false;

            // Disposing the writer flushes and closes the request stream. The body must be
            // complete before GetResponse is called.
            using (var streamWriter = new StreamWriter(objWebRequest.GetRequestStream()))
            {
                try
                {
                    streamWriter.Write(strData);
                }
                catch (Exception e)
                {
                    // A failed write returns at once, and no response is read.
                    strMessage = e.Message;
                    return false;
                }
            }

            // Read HubSpot's answer; an error status comes as a WebException.
            try
            {
                using (var objWebResponse = objWebRequest.GetResponse())
                using (var streamReader = new StreamReader(objWebResponse.GetResponseStream()))
                {
                    strMessage = streamReader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                // An error status comes with a response whose body holds HubSpot's explanation.
                // Without any response, for example on a timeout, the exception text is used.
                strMessage = e.Response == null ? e.Message : new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                return false;
            }

            // True only when HubSpot answered with a success status.
            return true;
        } // End of method Post_To_HubSpot_FormsAPI
        #endregion
    }  // End of Class HubspotPostFormData
}  // End of the namespace Tasks.Automation.Hubspot
