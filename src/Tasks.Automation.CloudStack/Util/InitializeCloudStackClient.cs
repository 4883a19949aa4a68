#region

using System;
using System.Activities;
using System.ComponentModel;
using CloudStack.SDK;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.CloudStack
{
    public class InitializeCloudStackClient : VIPNativeActivity
    {
        #region Properties

        #region InputProperties

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> API_URL { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> API_KEY { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> SECRET_KEY { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Username { get; set; }

        /// <summary>
        /// Not required because only the password login path reads it, as SSOKey is read only on
        /// the SSO path.
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> Password { get; set; }

        [Category("Input Properties")]
        public InArgument<string> SSOKey { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> DomainName { get; set; }

        /// <summary>
        /// Passed only to Login; the SSO path ignores it.
        /// </summary>
        [Category("Input Properties")]
        public InArgument<bool> HashPassword { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> IsSSOLogin { get; set; }

        #endregion InputProperties

        #region OutArguments

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<Client> CluodStackClient { get; set; }
        #endregion 
#endregion

        /// <summary>
        /// Perform custom activity execution within this method
        /// </summary>
        /// <param name="context"></param>
        public override void ExecuteActivity(NativeActivityContext context)
        {

            Logger.LogMessage("Initializing CloudStack Client");
            // new Uri throws on a null or malformed API_URL before any login is tried.
            Client client = new Client(new Uri(API_URL.Get(context)), API_KEY.Get(context), SECRET_KEY.Get(context));
            Logger.LogMessage("Initialized CloudStack Client");
            
            // An unset IsSSOLogin reads as false, so password login is the default path.
            if (IsSSOLogin.Get(context) == false)
            {
                Logger.LogMessage("Login to CloudStack");
                client.Login(Username.Get(context), Password.Get(context), DomainName.Get(context),
                    HashPassword.Get(context));
                Logger.LogMessage("Logged In to CloudStack");
            }
            else
            {
                Logger.LogMessage("SSO to CloudStack");
                client.LoginWithSso(Username.Get(context), SSOKey.Get(context), DomainName.Get(context));
                Logger.LogMessage("SSO to CloudStack complete");
            }
            // The output is set only after login returns, so a failed login leaves it unset
            // instead of passing on a client with no session.
            CluodStackClient.Set(context, client);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
