// Stands in for OpenQA.Selenium.Appium.MultiTouch.MultiAction of Appium.WebDriver 1.x (not served):
// touch actions of several fingers sent to the Appium server as one touch/multi/perform request.
using System.Collections.Generic;
using System.Linq;

namespace OpenQA.Selenium.Appium.MultiTouch
{
    public class MultiAction
    {
        private readonly AppiumDriver driver;
        private readonly IWebElement element;
        private readonly List<TouchAction> actions = new List<TouchAction>();

        public MultiAction()
        {
        }

        public MultiAction(AppiumDriver driver) : this(driver, null)
        {
        }

        public MultiAction(IWebElement element) : this(null, element)
        {
        }

        public MultiAction(AppiumDriver driver, IWebElement element)
        {
            this.driver = driver;
            this.element = element;
        }

        public MultiAction Add(TouchAction touchAction)
        {
            actions.Add(touchAction);
            return this;
        }

        public void Perform()
        {
            var parameters = new Dictionary<string, object> { { "actions", actions.Select(a => a.GetParameters()).ToList() } };
            if (element != null)
            {
                parameters["elementId"] = ((AppiumWebElement)element).ElementId;
            }
            driver.Run(AppiumDriver.PerformMultiActionCommand, parameters);
        }
    }
}
