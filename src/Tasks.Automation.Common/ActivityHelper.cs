using System;
using System.Linq;
using System.Text;

using System.Activities.Presentation;
using System.Activities.Presentation.Services;
using System.Activities;
using System.Activities.Statements;
using System.Threading;
using System.IO;
using System.Activities.XamlIntegration;
using System.Activities.Core.Presentation;
using System.Windows;
using System.Runtime.Versioning;

namespace Tasks.Automation.Common
{
    public class ActivityHelper
    {
        /// <summary>
        /// Loads a flow file through the designer, applies the encrypted-variable update to its
        /// flowchart and turns the result into a runnable activity.
        /// </summary>
        private Activity getAct(string flowPath)
        {
            string xmlData = File.ReadAllText(flowPath);
            WorkflowDesigner localWd = new WorkflowDesigner()
            {
                Text = xmlData
            };
            // The designer targets .NET Framework 4.5 when it loads the XAML.
            localWd.Context.Services.GetService<DesignerConfigurationService>().TargetFrameworkName = new FrameworkName(".NETFramework", new Version(4, 5));
            localWd.Context.Services.GetService<DesignerConfigurationService>().LoadingFromUntrustedSourceEnabled = true;
            localWd.Load();
            ActivityBuilder activityBuilder = localWd.Context.Services.GetService<ModelService>().Root
                                                         .GetCurrentValue() as ActivityBuilder;
            Flowchart flowchart = null;
            if (activityBuilder != null)
            {
                flowchart = activityBuilder.Implementation as Flowchart;
            }

            Flowchart updatedFlowchart = VariablesHelper.UpdateFlowEncryptedVariablesForRun(flowchart);
            activityBuilder.Implementation = updatedFlowchart;

            // Saving the edited builder back to XAML and loading that text is what makes the
            // variable changes part of the returned activity.
            StringBuilder activityXaml = new StringBuilder();
            System.Xaml.XamlServices.Save(ActivityXamlServices.CreateBuilderWriter(
                new System.Xaml.XamlXmlWriter(new StringWriter(activityXaml), new System.Xaml.XamlSchemaContext())), activityBuilder);

            return ActivityXamlServices.Load(new StringReader(activityXaml.ToString()));
        }

        /// <summary>
        /// Loads the flow on a dedicated STA thread, because the designer needs STA. The call
        /// blocks until loading ends.
        /// </summary>
        public Activity GetActivity(string flowPath)
        {
            Activity result = null;
            Exception error = null;
            Thread t1 = new Thread(() => { try { result = getAct(flowPath); } catch (Exception ex) { error = ex; } });
            t1.SetApartmentState(ApartmentState.STA);
            t1.Start();
            t1.Join();
            if (error != null)
            {
                // An exception from the loading thread is rethrown on the calling thread.
                throw error;
            }
            return result;
        }
    }
}
