// Stands in for OpenQA.Selenium.Appium.AppiumWebElement of Appium.WebDriver 1.x (not served).
using System.Collections.Generic;
using OpenQA.Selenium.Remote;

namespace OpenQA.Selenium.Appium
{
    public class AppiumWebElement : RemoteWebElement
    {
        public AppiumWebElement(RemoteWebDriver parent, string id) : base(parent, id)
        {
        }

        internal string ElementId
        {
            get { return Id; }
        }

        public void SetImmediateValue(string value)
        {
            Execute(AppiumDriver.SetValueCommand, new Dictionary<string, object> { { "id", Id }, { "value", value } });
        }
    }
}
