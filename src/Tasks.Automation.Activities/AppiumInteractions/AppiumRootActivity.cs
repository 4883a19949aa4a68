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
    /// Opens a driver session on an Appium server from the given capabilities, and chooses the
    /// driver type from DevicePlatform.
    /// </summary>
    public class AppiumRootActivity : VIPAppiumNativeActivity
    {
        #region Properties

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> DevicePlatform { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> PlatformVersion { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> BrowserName { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> FwkVersion { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> DeviceName { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> Application { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> AutomationName { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> Server { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> AppPackage { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> AppActivity { get; set; }

        /// <summary>
        /// Counted in seconds; 0 means 180. The value is passed to the driver constructor as its
        /// initial command timeout.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<int> InitTimeoutSecs { get; set; }

        /// <summary>
        /// Counted in seconds. Only values above 0 are applied; 0 or less leaves the driver's
        /// implicit wait as it is.
        /// </summary>
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<int> ImplicitTimeoutSecs { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<bool> TakeScreenshot { get; set; }

        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<IWebDriver> OutTestDriver { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        public InArgument<bool> AutoWebView { get; set; }

        /// <summary>
        /// The driver is kept on the instance as well as in the output and in CurrentDriver.
        /// </summary>
        private IWebDriver driver;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Performs the execution of the activity.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Inputs
            var devicePlatform = DevicePlatform.Get(context);
            // An empty or missing platform becomes "win". No check below matches it, so it leads
            // to a plain RemoteWebDriver.
            if (string.IsNullOrEmpty(devicePlatform))
            {
                devicePlatform = "win";
            }

            var platformVersion = PlatformVersion.Get(context);
            var browserName = BrowserName.Get(context);
            var fwkVersion = FwkVersion.Get(context);
            var deviceName = DeviceName.Get(context);
            var application = Application.Get(context);
            var automationName = AutomationName.Get(context);
            var server = Server.Get(context);
            var initTimeoutSecs = InitTimeoutSecs.Get(context);
            var implicitTimeoutSecs = ImplicitTimeoutSecs.Get(context);
            var autoWebView = AutoWebView.Get(context);

            DesiredCapabilities capability = new DesiredCapabilities();
            // Capabilities are set even when their value is null. Only app, appPackage and
            // appActivity are added conditionally.
            capability.SetCapability("browserName", browserName);
            capability.SetCapability("appium-version", fwkVersion);
            capability.SetCapability("platformName", devicePlatform);
            capability.SetCapability("platformVersion", platformVersion);
            capability.SetCapability("deviceName", deviceName);
            capability.SetCapability("autoWebview", autoWebView);

            // Application wins over AppPackage and AppActivity. Those two are sent only as a pair,
            // when both are non-empty; if only one is given, neither is sent.
            if (!string.IsNullOrEmpty(application))
            {
                capability.SetCapability("app", application);
            }
            else
            {
                if (!string.IsNullOrEmpty(AppPackage.Get(context)) && !string.IsNullOrEmpty(AppActivity.Get(context)))
                {
                    capability.SetCapability("appPackage", AppPackage.Get(context));
                    capability.SetCapability("appActivity", AppActivity.Get(context));
                }
            }

            // The Uri constructor throws on a null or malformed Server value, which is before any
            // session is attempted.
            var serverUri = new Uri(server);

            if (initTimeoutSecs == 0)
            {
                // For example, 180 gives new TimeSpan(0, 0, 180), which is three minutes.
                initTimeoutSecs = 180;
            }

            // The comparison ignores case, so "Android" and "IOS" match too. Any other value,
            // including "win", gets a RemoteWebDriver, which lacks Appium-only calls such as
            // FindElementByAccessibilityId.
            if (devicePlatform.ToLower() == "android")
            {
                driver = new AndroidDriver(serverUri, capability, new TimeSpan(0, 0, initTimeoutSecs));
            }
            else if (devicePlatform.ToLower() == "ios")
            {
                driver = new IOSDriver(serverUri, capability, new TimeSpan(0, 0, initTimeoutSecs));
            }
            else
            {
                driver = new RemoteWebDriver(serverUri, capability, new TimeSpan(0, 0, initTimeoutSecs));
            }
            if (implicitTimeoutSecs > 0)
            {
                // The implicit wait applies to every later element lookup on this driver, so it
                // also delays the failure when an element is missing.
                driver.Manage().Timeouts().ImplicitWait = new TimeSpan(0, 0, implicitTimeoutSecs);
            }
            
            OutTestDriver.Set(context, driver);
            // The driver is set in both places: OutTestDriver for explicit wiring in the workflow,
            // and CurrentDriver on the base class.
            CurrentDriver = driver;
        }

        /// <summary>
        /// Does nothing; this activity creates the driver itself.
        /// </summary>
        /// <param name="context"></param>
        public override void PreExecute(NativeActivityContext context)
        {
        }

        #endregion
    }
}
