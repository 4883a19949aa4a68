#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Appium;
using System.Activities;
using System;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Finds an element by its AccessibilityID using the driver.
    /// </summary>
    public class AppiumFindElementByAccessibilityId : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'AccessibilityID' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<String> AccessibilityID { get; set; }

        /// <summary>
        /// The 'OutElement' argument.
        /// </summary>
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<IWebElement> OutElement { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppiumFindElementByAccessibilityId() : base()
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
            // Inputs
            var driver = Driver.Get(context);
            var accessibilityId = AccessibilityID.Get(context);

            // RequiredArgument only makes sure the argument is bound, so a bound variable can
            // still hold null; that case is checked here.
            if (driver != null)
            {
                // This lookup exists only on AppiumDriver, so the driver must be an Appium driver,
                // such as the Android or iOS driver from AppiumRootActivity. A plain
                // RemoteWebDriver, made there for other platforms, does not qualify.
                var element = (driver as AppiumDriver).FindElementByAccessibilityId(accessibilityId);
                // OutElement is optional; leave it unbound when only the existence check matters.
                OutElement.Set(context, element);
            }
            else
            {
                throw new Exception("Driver cannot be null");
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
