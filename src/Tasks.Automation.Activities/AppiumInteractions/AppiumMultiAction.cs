#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Appium;
using System.Activities;
using OpenQA.Selenium.Appium.MultiTouch;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Command mobile device using the driver.
    /// </summary>
    public class AppiumMultiAction : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'Element' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebElement> Element { get; set; }

        /// <summary>
        /// The 'OutMultiAction' argument.
        /// </summary>
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<MultiAction> OutMultiAction { get; set; }


        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppiumMultiAction() : base()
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
            var driver = CurrentDriver as AppiumDriver;
            var element = Element.Get(context);
            // Outputs
            MultiAction multiAction = null;

            // The driver comes from CurrentDriver, not from the Driver argument. The "as" cast
            // gives null for a driver that is not an AppiumDriver, and then only the element-only
            // or the empty constructor can run.
            if (element != null && driver != null)
            {
               multiAction = new MultiAction(driver, element);
            }
            else if (element != null)
            {
               multiAction = new MultiAction(element);
            }
            else if (driver != null)
            {
               multiAction = new MultiAction(driver);
            }
            else {
               multiAction = new MultiAction();
            }

            // The output is meant to be filled by AppiumPressTouchAction, through its
            // AppiumMultiAction input, and then run by AppiumMultiActionPerform.
            OutMultiAction.Set(context, multiAction);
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
