// Stands in for OpenQA.Selenium.Appium.MultiTouch.TouchAction of Appium.WebDriver 1.x (not served):
// a chain of touch steps sent to the Appium server as one touch/perform request.
using System.Collections.Generic;
using OpenQA.Selenium.Appium.Interfaces;

namespace OpenQA.Selenium.Appium.MultiTouch
{
    public class TouchAction : ITouchAction
    {
        private readonly AppiumDriver driver;
        private readonly List<Dictionary<string, object>> steps = new List<Dictionary<string, object>>();

        public TouchAction(AppiumDriver driver)
        {
            this.driver = driver;
        }

        public ITouchAction Press(double x, double y)
        {
            return Press(null, x, y);
        }

        public ITouchAction Press(IWebElement element, double? x = null, double? y = null)
        {
            return AddStep("press", element, x, y, null);
        }

        public ITouchAction Tap(double x, double y, long? count = null)
        {
            return Tap(null, x, y, count);
        }

        public ITouchAction Tap(IWebElement element, double? x = null, double? y = null, long? count = null)
        {
            return AddStep("tap", element, x, y, count);
        }

        public ITouchAction Wait(long? ms = null)
        {
            var options = new Dictionary<string, object>();
            if (ms != null)
            {
                options["ms"] = ms;
            }
            steps.Add(new Dictionary<string, object> { { "action", "wait" }, { "options", options } });
            return this;
        }

        public ITouchAction Release()
        {
            steps.Add(new Dictionary<string, object> { { "action", "release" } });
            return this;
        }

        public void Perform()
        {
            driver.Run(AppiumDriver.PerformTouchActionCommand, new Dictionary<string, object> { { "actions", GetParameters() } });
        }

        internal List<Dictionary<string, object>> GetParameters()
        {
            return steps;
        }

        private ITouchAction AddStep(string action, IWebElement element, double? x, double? y, long? count)
        {
            var options = new Dictionary<string, object>();
            if (element != null)
            {
                options["element"] = ((AppiumWebElement)element).ElementId;
            }
            if (x != null && y != null)
            {
                options["x"] = x;
                options["y"] = y;
            }
            if (count != null)
            {
                options["count"] = count;
            }
            steps.Add(new Dictionary<string, object> { { "action", action }, { "options", options } });
            return this;
        }
    }
}
