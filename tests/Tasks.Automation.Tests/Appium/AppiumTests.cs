using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using OpenQA.Selenium;
using OpenQA.Selenium.Appium.Android;
using OpenQA.Selenium.Appium.MultiTouch;
using OpenQA.Selenium.Remote;
using Tasks.Automation.Activities;
using Xunit;

namespace Tasks.Automation.Tests.Appium
{
    /// <summary>
    /// Runs the Appium activities against stubs/AppiumServer, a loopback Appium server with a counter app on its device:
    /// "plus" counts up the "count" label, "user" is a text field.
    /// </summary>
    public class AppiumTests : IDisposable
    {
        private readonly Process server;
        private readonly string url;

        public AppiumTests()
        {
            // The repository root is the first ancestor folder that holds "stubs".
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
            {
                root = root.Parent;
            }
            var script = Path.Combine(root.FullName, "stubs", "AppiumServer", "appium_server.py");
            // The script is given port 0. The first line it writes is read as the port it listens
            // on, and ReadLine blocks until that line comes.
            server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
            url = "http://127.0.0.1:" + server.StandardOutput.ReadLine().Trim() + "/wd/hub";
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            server.Dispose();
        }

        /// <summary>
        /// Inputs are name, value pairs in turn. A later pair with the same name overrides an
        /// earlier one.
        /// </summary>
        private static IDictionary<string, object> Run(Activity activity, params object[] namesAndValues)
        {
            var inputs = new Dictionary<string, object>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                inputs[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return WorkflowRunner.Run(activity, inputs);
        }

        private IWebDriver StartDriver(string platform = "Android")
        {
            // A one-second implicit timeout keeps failing lookups, such as "missing", short.
            return (IWebDriver)Run(new AppiumRootActivity(), "DevicePlatform", platform, "PlatformVersion", "9", "DeviceName", "emulator-5554",
                "Application", "/apps/counter.apk", "Server", url, "ImplicitTimeoutSecs", 1)["OutTestDriver"];
        }

        private static IWebElement FindById(IWebDriver driver, string id)
        {
            return (IWebElement)Run(new AppiumFindElementById(), "Driver", driver, "ElementID", id)["OutElement"];
        }

        private static string Count(IWebDriver driver)
        {
            return (string)Run(new AppiumGetElementText(), "Driver", driver, "Element", FindById(driver, "count"))["ElementText"];
        }

        [Fact]
        public void RootActivityStartsASessionAndQuitEndsIt()
        {
            var driver = StartDriver();
            // The Android platform gives an AndroidDriver, while a null platform gives a plain
            // RemoteWebDriver.
            Assert.IsType<AndroidDriver>(driver);
            Assert.Equal("0", Count(driver));

            Run(new AppiumQuitDriverActivity(), "Driver", driver);
            // Once the session has ended, any further command on the driver throws.
            Assert.ThrowsAny<WebDriverException>(() => Count(driver));
        }

        [Fact]
        public void ElementActivitiesFindClickTypeAndRead()
        {
            var driver = StartDriver();
            // A click by id and a click by name count up twice, so the label then reads "2".
            var plus = (IWebElement)Run(new AppiumClickElementById(), "Driver", driver, "ElementID", "plus")["OutElement"];
            Assert.Equal("Plus", plus.Text);
            Run(new AppiumClickElementByName(), "Driver", driver, "ElementName", "Plus");
            var label = (IWebElement)Run(new AppiumFindElementByAccessibilityId(), "Driver", driver, "AccessibilityID", "count label")["OutElement"];
            Assert.Equal("2", label.Text);
            Assert.Equal("Reset", ((IWebElement)Run(new AppiumFindElementByName(), "Driver", driver, "ElementName", "Reset")["OutElement"]).Text);

            var field = (IWebElement)Run(new AppiumFindElementByXPath(), "Driver", driver, "XPath", "//android.widget.EditText")["OutElement"];
            Run(new AppiumInputText(), "Driver", driver, "Element", field, "InputText", "bob");
            // Without ClearExistingValue the field is cleared first, so "alice" replaces "bob"
            // instead of following it.
            Run(new AppiumInputText(), "Driver", driver, "Element", field, "InputText", "alice");
            Assert.Equal("alice", Run(new AppiumGetElementText(), "Driver", driver, "Element", field)["ElementText"]);

            // An unknown id throws only after the implicit timeout has passed.
            Assert.Throws<NoSuchElementException>(() => FindById(driver, "missing"));
            Run(new AppiumQuitDriverActivity(), "Driver", driver);
        }

        [Fact]
        public void DefaultPlatformGivesAPlainRemoteDriverThatFindsElements()
        {
            var driver = StartDriver(null);
            Assert.Equal(typeof(RemoteWebDriver), driver.GetType());
            Run(new AppiumClickElementById(), "Driver", driver, "ElementID", "plus");
            Assert.Equal("1", Count(driver));

            // typed text goes after what the field holds, unless it is to be cleared first
            var field = FindById(driver, "user");
            Run(new AppiumInputText(), "Driver", driver, "Element", field, "InputText", "bob");
            Run(new AppiumInputText(), "Driver", driver, "Element", field, "InputText", "by", "ClearExistingValue", false);
            Assert.Equal("bobby", field.Text);
            Run(new AppiumInputText(), "Driver", driver, "Element", field, "InputText", "alice", "ClearExistingValue", true);
            Assert.Equal("alice", field.Text);
            Run(new AppiumQuitDriverActivity(), "Driver", driver);
        }

        [Fact]
        public void TouchActionsTapAndPressAtOnceOrTogether()
        {
            var driver = StartDriver();
            var plus = FindById(driver, "plus");

            // at once: two taps at coordinates inside "plus" (no Driver given: the session's driver is kept), a press held and released
            Run(new AppiumTapTouchAction(), "X", 30.0, "Y", 130.0, "TapCount", 2L);
            Run(new AppiumPressTouchAction(), "Driver", driver, "Element", plus, "WaitInMs", 100L);
            // The two taps and one press give 3.
            Assert.Equal("3", Count(driver));

            // together: two fingers tap "plus" in one multi-touch action
            var multiAction = new Variable<MultiAction>("multiAction");
            // Order matters: the MultiAction must exist before the actions are added, and Perform
            // must come last.
            WorkflowRunner.Run(new Sequence
            {
                Variables = { multiAction },
                Activities =
                {
                    new AppiumMultiAction { Driver = new InArgument<IWebDriver>(driver), OutMultiAction = multiAction },
                    new AppiumTapTouchAction { Driver = new InArgument<IWebDriver>(driver), Element = new InArgument<IWebElement>(plus), AppiumMultiAction = multiAction },
                    new AppiumPressTouchAction { Driver = new InArgument<IWebDriver>(driver), X = 160.0, Y = 190.0, WaitInMs = 50L, AppiumMultiAction = multiAction },
                    new AppiumMultiActionPerform { Driver = new InArgument<IWebDriver>(driver), MultiAction = multiAction }
                }
            });
            // The two fingers add 2 to 3.
            Assert.Equal("5", Count(driver));

            var file = Path.Combine(Path.GetTempPath(), "appium-" + Guid.NewGuid().ToString("N") + ".png");
            Run(new AppiumScreenshotActivity(), "Driver", driver, "FilePath", file);
            // Bitmap keeps the file open until it is disposed, so the delete must come after this
            // block.
            using (var screenshot = new Bitmap(file))
            {
                // 360 by 640 is the screen size of the stub device.
                Assert.Equal(new Size(360, 640), screenshot.Size);
            }
            File.Delete(file);
            Run(new AppiumQuitDriverActivity(), "Driver", driver);
        }
    }
}
