// Stands in for OpenQA.Selenium.Appium.Android.AndroidDriver of Appium.WebDriver 1.x (not served).
using System;
using OpenQA.Selenium.Remote;

namespace OpenQA.Selenium.Appium.Android
{
    public class AndroidDriver : AppiumDriver
    {
        public AndroidDriver(Uri remoteAddress, DesiredCapabilities desiredCapabilities, TimeSpan commandTimeout)
            : base(remoteAddress, desiredCapabilities, commandTimeout)
        {
        }
    }
}
