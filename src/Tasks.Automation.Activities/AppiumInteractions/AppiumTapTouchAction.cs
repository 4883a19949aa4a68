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
    /// Taps the target element or coordinates.
    /// </summary>
    public class AppiumTapTouchAction : VIPAppiumNativeActivity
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
        /// Passed to Tap unchanged, including when null.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<long?> TapCount { get; set; }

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
        public AppiumTapTouchAction() : base()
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

            // Built on CurrentDriver rather than the Driver argument. PreExecute has already
            // stored Driver if one was given; otherwise the session left by an earlier Appium
            // activity is used.
            var action = new TouchAction(driver);
            ITouchAction actionWithWait = null;
            // With no element, X and Y are screen coordinates. A tap is added only when both are
            // set, so otherwise the action stays empty.
            if (Element.Get(context) == null)
            {
                if(X.Get(context) != null && Y.Get(context) != null)
                {
                    actionWithWait = action.Tap(X.Get(context).GetValueOrDefault(), Y.Get(context).GetValueOrDefault(), TapCount.Get(context));
                }
            } else
            {
                // With an element, X and Y are passed along relative to it. If either one is
                // missing, both are dropped and the element alone is tapped.
                if (X.Get(context) != null && Y.Get(context) != null)
                {
                    actionWithWait = action.Tap(element, X.Get(context), Y.Get(context), TapCount.Get(context));
                } else
                {
                    actionWithWait = action.Tap(element, null, null, TapCount.Get(context));
                }
            }

            // The wait and release are added only when a tap was built and WaitInMs is set.
            if (WaitInMs.Get(context) != null && actionWithWait != null)
            {
                actionWithWait.Wait(WaitInMs.Get(context).GetValueOrDefault()).Release();
            }

            // Without a MultiAction the tap runs at once. With one, it is only queued, and
            // performing it is left to whoever holds that MultiAction.
            if (this.AppiumMultiAction.Get(context) == null)
            {
                action.Perform();
            } else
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
            CurrentDriver = this.Driver.Get(context);
        }

        #endregion
    }
}
