// Stands in for OpenQA.Selenium.Appium.iOS.IOSDriver of Appium.WebDriver 1.x (not served).
using System;
using OpenQA.Selenium.Remote;

namespace OpenQA.Selenium.Appium.iOS
{
    public class IOSDriver : AppiumDriver
    {
        public IOSDriver(Uri remoteAddress, DesiredCapabilities desiredCapabilities, TimeSpan commandTimeout)
            : base(remoteAddress, desiredCapabilities, commandTimeout)
        {
        }
    }
}
