#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System.Activities;
using System;
using OpenQA.Selenium.Appium;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Input a text using the driver into an element.
    /// </summary>
    public class AppiumInputText : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'InputText' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<String> InputText { get; set; }

        /// <summary>
        /// The 'Element' argument.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebElement> Element { get; set; }

        /// <summary>
        /// When true, the element is cleared before the new text is entered.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<bool> ClearExistingValue { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppiumInputText() : base()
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

            // The driver is only checked for null here; all input goes through the element itself.
            if (driver != null)
            {
                var element = Element.Get(context);

                // A null element does nothing: no text is entered and no error is raised.
                if (element != null)
                {
                    // Appium elements get their value set directly through SetImmediateValue,
                    // while every other element receives simulated keystrokes.
                    if (element is AppiumWebElement)
                    {
                        if (ClearExistingValue.Get(context))
                        {
                            (element as AppiumWebElement).Clear();
                        }
                        (element as AppiumWebElement).SetImmediateValue(InputText.Get(context));
                    }
                    else
                    {
                        if (ClearExistingValue.Get(context))
                        {
                            element.Clear();
                        }
                        // SendKeys types onto whatever the field already holds, so
                        // ClearExistingValue decides whether the old text stays.
                        element.SendKeys(InputText.Get(context));
                    }
                }
            }
            else
            {
                throw new Exception("Driver cannot be null");
            }
        }

        /// <summary>
        /// Copies the Driver argument into CurrentDriver on the base class.
        /// </summary>
        public override void PreExecute(NativeActivityContext context)
        {
            CurrentDriver = this.Driver.Get(context);
        }

        #endregion
    }
}
