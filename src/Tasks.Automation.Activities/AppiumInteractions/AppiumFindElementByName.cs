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
    /// Finds an element by its name using the driver.
    /// </summary>
    public class AppiumFindElementByName : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'ElementName' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<String> ElementName { get; set; }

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
        public AppiumFindElementByName() : base()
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
            var elementName = ElementName.Get(context);

            // RequiredArgument only makes sure the argument is bound, so a bound variable can
            // still hold null; that case is checked here.
            if (driver != null)
            {
                // The driver must be a RemoteWebDriver or a subclass for this cast to succeed. If
                // several elements share the name, the first match is returned.
                var element = ((RemoteWebDriver)driver).FindElementByName(elementName);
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
