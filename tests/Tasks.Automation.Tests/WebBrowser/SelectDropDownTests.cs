using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using Tasks.Automation.WebBrowser;
using Xunit;

namespace Tasks.Automation.Tests.WebBrowser
{
    public class SelectDropDownTests
    {
        [Fact]
        public void SelectDropDownSelectsByIndexValueAndText()
        {
            // A unique file name keeps runs from overwriting each other's page.
            var page = Path.Combine(Path.GetTempPath(), "dropdown-" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(page, "<html><body><select id='fruit'><option value='a'>Apple</option><option value='b'>Banana</option>"
                + "<option value='c'>Cherry</option></select></body></html>");
            var service = ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver");
            service.SuppressInitialDiagnosticInformation = true;
            var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            options.AddArguments("--headless", "--no-sandbox", "--disable-gpu", "--disable-dev-shm-usage", "--disable-background-networking");
            using (var driver = new ChromeDriver(service, options, TimeSpan.FromMinutes(1)))
            {
                driver.Navigate().GoToUrl(new Uri(page).AbsoluteUri);
                var select = driver.FindElement(By.Id("fruit"));
                Func<string, string, IDictionary<string, object>> run = (by, value) => WorkflowRunner.Run(new SelectDropDown(), new Dictionary<string, object>
                {
                    { "WebDriver", driver }, { "WebElement", select }, { "SelectBy", by }, { "SelectValue", value }
                });

                // Index is zero-based, so "2" picks the third option, Cherry.
                var byIndex = run("Index", "2");
                Assert.Equal("Cherry", ((IWebElement)byIndex["OutSelectedOption"]).Text);
                Assert.Equal(new[] { "Apple", "Banana", "Cherry" }, ((List<IWebElement>)byIndex["OutOptions"]).Select(o => o.Text));
                Assert.Equal("Banana", ((IWebElement)run("value", "b")["OutSelectedOption"]).Text);
                Assert.Equal("Apple", ((IWebElement)run("text", "Apple")["OutSelectedOption"]).Text);
                // With no SelectBy, Cherry is not selected, and Apple stays selected from the
                // previous run.
                Assert.Equal("Apple", ((IWebElement)run(null, "Cherry")["OutSelectedOption"]).Text);
                // An unmatched text surfaces as the driver's own exception type, rethrown by
                // WorkflowRunner.
                Assert.Throws<NoSuchElementException>(() => run("text", "Durian"));
            }
            File.Delete(page);
        }
    }
}
