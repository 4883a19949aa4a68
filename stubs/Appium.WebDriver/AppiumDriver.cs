// Stands in for OpenQA.Selenium.Appium.AppiumDriver of Appium.WebDriver 1.x (not served): a RemoteWebDriver
// that adds the Appium commands (accessibility id, touch actions, immediate value) to Selenium 3.141.
using System;
using System.Collections.Generic;
using OpenQA.Selenium.Remote;

namespace OpenQA.Selenium.Appium
{
    public abstract class AppiumDriver : RemoteWebDriver
    {
        internal const string PerformTouchActionCommand = "performTouchAction";
        internal const string PerformMultiActionCommand = "performMultiAction";
        internal const string SetValueCommand = "setValue";

        protected AppiumDriver(Uri remoteAddress, ICapabilities desiredCapabilities, TimeSpan commandTimeout)
            : base(remoteAddress, desiredCapabilities, commandTimeout)
        {
            // Only these three Appium commands are added, while the Appium.WebDriver class
            // registers many more.
            var commands = CommandExecutor.CommandInfoRepository;
            commands.TryAddCommand(PerformTouchActionCommand, new CommandInfo(CommandInfo.PostCommand, "/session/{sessionId}/touch/perform"));
            commands.TryAddCommand(PerformMultiActionCommand, new CommandInfo(CommandInfo.PostCommand, "/session/{sessionId}/touch/multi/perform"));
            commands.TryAddCommand(SetValueCommand, new CommandInfo(CommandInfo.PostCommand, "/session/{sessionId}/appium/element/{id}/value"));
            ElementFactory = new AppiumElementFactory(this);
        }

        public IWebElement FindElementByAccessibilityId(string selector)
        {
            return FindElement("accessibility id", selector);
        }

        internal Response Run(string command, Dictionary<string, object> parameters)
        {
            return Execute(command, parameters);
        }

        private class AppiumElementFactory : RemoteWebElementFactory
        {
            public AppiumElementFactory(RemoteWebDriver driver) : base(driver)
            {
            }

            public override RemoteWebElement CreateElement(Dictionary<string, object> elementDictionary)
            {
                return new AppiumWebElement(ParentDriver, GetElementId(elementDictionary));
            }
        }
    }
}
