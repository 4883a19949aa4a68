using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using System.Linq;

namespace Tasks.Automation.WebBrowser
{
    /// <summary>
    /// Optionally selects an option in a select element, then reports the selected option and the
    /// full option list.
    /// </summary>
    public class SelectDropDown : VIPNativeActivity
    {
        #region input Properties

        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Open browser window")]
        public InArgument<IWebDriver> WebDriver { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Element")]
        public InArgument<IWebElement> WebElement { get; set; }

        [Category("Input Properties")]
        [Description("Select By. Leave Empty if nothing needs to be selected")]
        public InArgument<string> SelectBy { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Value")]
        public InArgument<string> SelectValue { get; set; }

        #endregion

        #region output Properties

        [Category("Output Properties")]
        [Description("Selected Option")]
        public OutArgument<IWebElement> OutSelectedOption { get; set; }

        [Category("Output Properties")]
        [Description("Selected Option")]
        public OutArgument<List<IWebElement>> OutOptions { get; set; }
        #endregion
        public override void ExecuteActivity(NativeActivityContext context)
        {
            SelectElement element = new SelectElement(WebElement.Get(context));
            // The mode is matched case-insensitively. A null, empty or unknown mode selects
            // nothing and only reads the current state.
            switch ((SelectBy.Get(context) ?? string.Empty).ToLower())
            {
                case "index":
                    // The index is zero-based, and a non-numeric value throws a FormatException.
                    element.SelectByIndex(int.Parse(SelectValue.Get(context)));
                    break;
                case "value":
                    element.SelectByValue(SelectValue.Get(context));
                    break;
                case "text":
                    element.SelectByText(SelectValue.Get(context));
                    break;
                default:
                    break;

            }

            // SelectedOption throws a NoSuchElementException when no option is selected. For a
            // multi-select it gives the first selected option.
            OutSelectedOption.Set(context,element.SelectedOption);
            OutOptions.Set(context, element.Options.ToList());


        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
