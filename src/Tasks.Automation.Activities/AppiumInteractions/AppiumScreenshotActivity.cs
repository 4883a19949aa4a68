#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Appium;
using System.Activities;
using System;
using OpenQA.Selenium.Appium.Android;
using OpenQA.Selenium.Appium.iOS;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Saves a screenshot of the device screen from the given driver to FilePath.
    /// </summary>
    public class AppiumScreenshotActivity : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'FilePath' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<String> FilePath { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Performs the execution of the activity.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Uses the Driver argument itself, not CurrentDriver. The driver must implement
            // ITakesScreenshot, or the cast below throws InvalidCastException.
            var driver = Driver.Get(context);
            var filePath = FilePath.Get(context);
            ((ITakesScreenshot)driver).GetScreenshot().SaveAsFile(filePath);
        }

        /// <summary>
        /// Sets currentDriver to the 'Driver' argument value, if not null.
        /// If 'driver' argument is null, the currentDriver is kept same.
        /// </summary>
        /// <param name="context"></param>
        public override void PreExecute(NativeActivityContext context)
        {
            // Stored so that later Appium activities with no Driver of their own reuse this
            // session.
            CurrentDriver = this.Driver.Get(context);
        }

        #endregion
    }
}
