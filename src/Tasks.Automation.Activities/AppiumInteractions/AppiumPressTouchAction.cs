#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Appium;
using System.Activities;
using OpenQA.Selenium.Appium.MultiTouch;
using Tasks.Automation.Common;
using OpenQA.Selenium.Appium.Interfaces;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Press the target element or coordinates for a certain time.
    /// </summary>
    public class AppiumPressTouchAction : VIPAppiumNativeActivity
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
        /// The 'X' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<double?> X { get; set; }

        /// <summary>
        /// The 'Y' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<double?> Y { get; set; }

        /// <summary>
        /// The 'WaitInMs' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<long?> WaitInMs { get; set; }

        /// <summary>
        /// The 'AppiumMultiAction' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<MultiAction> AppiumMultiAction { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppiumPressTouchAction() : base()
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

            // The action is built on CurrentDriver, not on the Driver argument, so CurrentDriver
            // has to hold an Appium driver.
            var action = new TouchAction(driver);
            ITouchAction actionWithWait = null;
            // With no element, a press happens only when both X and Y are given. If either is
            // missing, actionWithWait stays null and the action holds no steps.
            if (Element.Get(context) == null)
            {
                if (X.Get(context) != null && Y.Get(context) != null)
                {
                    // GetValueOrDefault cannot fall back to a default here, because both values
                    // were checked for null just above.
                    actionWithWait = action.Press(X.Get(context).GetValueOrDefault(), Y.Get(context).GetValueOrDefault());
                }
            } else
            {
                if (X.Get(context) != null && Y.Get(context) != null)
                {
                    // With an element, X and Y are passed to Press together with the element, or
                    // both are left out. Giving only one of them counts as giving neither.
                    actionWithWait = action.Press(element, X.Get(context), Y.Get(context));
                } else
                {
                    actionWithWait = action.Press(element, null, null);
                }
            }

            // The wait and release are chained only when WaitInMs is given. For example, 500 holds
            // the press for half a second before release. Without WaitInMs, the action ends with
            // the press.
            if(WaitInMs.Get(context) != null && actionWithWait != null)
            {
                actionWithWait.Wait(WaitInMs.Get(context).GetValueOrDefault()).Release();
            }

            // With no MultiAction, the press runs at once. Otherwise it is only queued, and it
            // runs when AppiumMultiActionPerform performs that MultiAction.
            if (this.AppiumMultiAction.Get(context) == null)
            {
                action.Perform();
            }
            else
            {
                this.AppiumMultiAction.Get(context).Add(action);
            }
        }

        /// <summary>
        /// Sets currentDriver to the 'Driver' argument value, if not null.
        /// If 'driver' argument is null, the currentDriver is kept same.
        /// </summary>
        /// <param name="context"></param>
        public override void PreExecute(NativeActivityContext context)
        {
            // Copies the Driver argument into CurrentDriver, which ExecuteActivity uses as the
            // driver for the TouchAction.
            CurrentDriver = this.Driver.Get(context);
        }

        #endregion
    }
}
