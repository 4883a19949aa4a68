#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Appium;
using System.Activities;
using System;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Clicks an element by its id using the driver.
    /// </summary>
    public class AppiumClickElementById : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'ElementID' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<String> ElementID { get; set; }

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
        public AppiumClickElementById() : base()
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
            var elementId = ElementID.Get(context);

            // RequiredArgument only makes sure the argument is bound, so a bound variable can
            // still hold null; that case is checked here.
            if (driver != null)
            {
                // The driver must be a RemoteWebDriver or a subclass, such as the drivers made by
                // AppiumRootActivity, or the cast throws.
                var element = ((RemoteWebDriver)driver).FindElementById(elementId);

                if (element != null)
                {
                    element.Click();
                }

                // The element is output after the click, so later steps can reuse it without
                // looking it up again.
                OutElement.Set(context, element);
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
