using System;
using System.Activities;
using Tasks.Automation.Common;
using System.ComponentModel;
using System.Windows;
using System.Activities.Presentation;
using System.Activities.Core.Presentation;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;

namespace Tasks.Automation.Common
{
    public class RegexReplaceActivity : VIPNativeActivity
    {
        [Description("Input string to find and replace content")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> Input { get; set; }

        [Description("Regular Expression to find content")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> RegExFindWhat { get; set; }

        [Description("Replacement content for all occurrences of found content")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> ReplaceWith { get; set; }

        [Description("Output after replacement")]
        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<string> RegExReplaceOutput { get; set; }

        public RegexReplaceActivity()
        {
            // This only sets the designer colour and has no effect on the replacement result.
            this.BackgroundColorName = BackgroundColors.Seashell;
        }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            string inputString = Input.Get(context);
            // Every match is replaced, and $ sequences in ReplaceWith are substitutions (for
            // example $1 or $$). So "a1b22" with pattern \d+ and "#" gives "a#b#". A null value in
            // any of the three inputs, or an invalid pattern, throws.
            inputString = Regex.Replace(inputString, RegExFindWhat.Get(context), ReplaceWith.Get(context));
            RegExReplaceOutput.Set(context, inputString);
        }

        public override void PostExecute(NativeActivityContext context) { }

        public override void PreExecute(NativeActivityContext context) { }
    }

}
