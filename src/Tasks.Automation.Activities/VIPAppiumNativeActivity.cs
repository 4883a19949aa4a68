#region Imports

using OpenQA.Selenium;

#endregion

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Base of the Appium activities: keeps the driver of the running Appium session.
    /// </summary>
    public abstract class VIPAppiumNativeActivity : VIPNativeActivity
    {
        /// <summary>
        /// Static, so it is shared by every Appium activity in the process: a driver set by one
        /// activity is seen by all later ones.
        /// </summary>
        private static IWebDriver currentDriver;

        /// <summary>
        /// The driver the last activity worked with. Setting null keeps the current driver.
        /// </summary>
        protected IWebDriver CurrentDriver
        {
            get { return currentDriver; }
            set
            {
                // Null is ignored so that an activity with no Driver argument keeps the earlier
                // session.
                if (value != null)
                {
                    currentDriver = value;
                }
            }
        }
    }
}
