#region Imports

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System.Activities;
using System;
using Tasks.Automation.Common;

#endregion

namespace Tasks.Automation.Activities
{
    /// <summary>
    /// Gets the text of an element.
    /// </summary>
    public class AppiumGetElementText : VIPAppiumNativeActivity
    {
        #region Properties

        /// <summary>
        /// The 'Driver' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebDriver> Driver { get; set; }

        /// <summary>
        /// The 'Element' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IWebElement> Element { get; set; }

        /// <summary>
        /// The 'ElementText' argument.
        /// </summary>
        [RequiredArgument]
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<String> ElementText { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppiumGetElementText() : base()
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
            var element = Element.Get(context);

            // A null element fails the activity with a plain Exception instead of leaving
            // ElementText unset, so later activities never see a stale or missing value.
            if(element != null)
            {
                // Text is read from the driver at this moment, so the output holds what the
                // element shows now, not when it was located.
                ElementText.Set(context, element.Text);
            }
            else
            {
                throw new Exception("Input element cannot be null");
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
