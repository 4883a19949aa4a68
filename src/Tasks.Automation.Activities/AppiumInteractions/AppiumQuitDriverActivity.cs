#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System.Activities;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Quits driver
    /// </summary>
    public class AppiumQuitDriverActivity : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppiumQuitDriverActivity() : base() { }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Performs the execution of the activity.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var driver = Driver.Get(context);

            // A null driver is skipped without error, so this activity can run even when no
            // session was ever created.
            if (driver != null)
            {
                // Quit ends the whole driver session rather than just the current window, so later
                // activities cannot reuse this driver instance.
                driver.Quit();
            }
        }

        /// <summary>
        /// Sets currentDriver to the 'Driver' argument value, if not null.
        /// If 'driver' argument is null, the currentDriver is kept same.
        /// </summary>
        /// <param name="context"></param>
        public override void PreExecute(NativeActivityContext context)
        {
            CurrentDriver = this.Driver.Get(context);
        }

        #endregion
    }
}
