namespace Tasks.Automation.SalesForce
{
    using System.Activities;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Salesforce.Common;
    using Salesforce.Force;
    using Tasks.Automation.Common;

    /// <summary>
    /// An activity that acts as client side proxy for Salesforce access.
    /// </summary>
    public class OpenSession : VIPNativeActivity
    {
        /// <summary>
        /// Gets or sets Salesforce application ConsumerKey
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> ConsumerKey { get; set; }

        /// <summary>
        /// Gets or sets Salesforce application ConsumerSecret
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> ConsumerSecret { get; set; }

        /// <summary>
        /// Gets or sets Salesforce username
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> Username { get; set; }

        /// <summary>
        /// Gets or sets Salesforce password
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// Gets or sets Salesforce access point url
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> SFAPIUrl { get; set; }

        /// <summary>
        /// Gets or sets Salesforce security token
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> SecurityToken { get; set; }

        /// <summary>
        /// Gets or sets Salesforce client instance
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<ForceClient> ForceClient { get; set; }

        /// <summary>
        /// Executes the session opening control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native code executes.
        /// </param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var authClient = new AuthenticationClient();
            // Salesforce's username-password flow expects the security token appended to the
            // password. A null token leaves the password alone, because C# concatenation treats
            // null as empty.
            Task authenticationCall = authClient.UsernamePasswordAsync(
                this.ConsumerKey.Get(context),
                this.ConsumerSecret.Get(context),
                this.Username.Get(context),
                this.Password.Get(context) + this.SecurityToken.Get(context),
                this.SFAPIUrl.Get(context));

            // Blocks until authentication finishes. A failed login surfaces here as an
            // AggregateException wrapping the underlying error.
            authenticationCall.Wait();

            // These are only filled once the call above has completed, so they must be read after
            // Wait.
            string instanceUrl = authClient.InstanceUrl;
            string token = authClient.AccessToken;
            string version = authClient.ApiVersion;

            // The client is bound to the instance URL and API version returned by the login, not
            // to SFAPIUrl.
            var client = new ForceClient(instanceUrl, token, version);

            this.ForceClient.Set(context, client);
        }

        /// <summary>
        /// Executes the native prologue control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native prologue will start its execution.
        /// </param>
        public override void PreExecute(NativeActivityContext context)
        {
        }

        /// <summary>
        /// Executes the native epilogue control flow
        /// </summary>
        /// <param name="context">
        /// The context environment in which the native epilogue will start its execution.
        /// </param>
        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
