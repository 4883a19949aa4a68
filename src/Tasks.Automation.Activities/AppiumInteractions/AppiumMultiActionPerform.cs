#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Appium;
using System.Activities;
using OpenQA.Selenium.Appium.MultiTouch;
using OpenQA.Selenium.Interactions;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Command mobile device using the driver.
    /// </summary>
    public class AppiumMultiActionPerform : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'MultiAction' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<MultiAction> MultiAction { get; set; }


        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppiumMultiActionPerform() : base()
        {

        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// Performs the execution of the activity.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Runs every touch action added to the MultiAction together. MultiAction must hold a
            // non-null value. The Driver argument only feeds CurrentDriver; it plays no part in
            // this call.
            MultiAction.Get(context).Perform();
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
