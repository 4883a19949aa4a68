// Stands in for OpenQA.Selenium.Appium.Interfaces.ITouchAction of Appium.WebDriver 1.x (not served).
namespace OpenQA.Selenium.Appium.Interfaces
{
    public interface ITouchAction
    {
        ITouchAction Wait(long? ms = null);

        ITouchAction Release();
    }
}
