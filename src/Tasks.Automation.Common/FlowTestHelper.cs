using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Statements;
using System.Collections.Generic;

namespace Tasks.Automation.Common
{
    public class TestCase
    {
        /// <summary>
        /// The counter is static, so Sequence numbers come from one process-wide count starting at
        /// 1, in creation order across all instances.
        /// </summary>
        private static int _sequence = 1;
        public int Sequence { get; set; }
        public string Name { get; set; }
        public List<TestStep> Steps { get; set; } = new List<TestStep>();

        public List<TestCase> TestCases { get; set; } = new List<TestCase>();

        public TestCase()
        {
            Sequence = _sequence++;
        }
    }

    public class TestStep
    {
        private static int _sequence = 1;
        public int Sequence { get; set; }

        public List<TestCase> TestCases { get; set; } = new List<TestCase>();
        public string StepName { get; set; }

        public TestStep()
        {
            Sequence = _sequence++;
        }
    }

    public class FlowTestHelper
    {
        /// <summary>
        /// Mirrors the activity tree into a TestCase tree: each activity becomes a child TestCase
        /// named by its DisplayName, and rootTestCase.Name is overwritten.
        /// </summary>
        public static void InspectActivity(Activity root, int indent, TestCase rootTestCase)
        {
            rootTestCase.Name = root.DisplayName;
            // GetActivities yields only immediate children, so the recursion below is what reaches
            // deeper levels.
            IEnumerator<Activity> rootActivities = WorkflowInspectionServices.GetActivities(root).GetEnumerator();

            while (rootActivities.MoveNext())
            {
                TestCase testCase = new TestCase();
                testCase.Name = rootActivities.Current.DisplayName;
                rootTestCase.TestCases.Add(testCase);

                InspectActivity(rootActivities.Current, indent + 2, testCase);
            }
        }

        /// <summary>
        /// Collects, for each flowchart in the designer's model, the display names of its FlowStep
        /// actions in node order.
        /// </summary>
        public static void GetTestCasesFromFlowChart(WorkflowDesigner wd, Activity activity, TestCase parentTestCase)
        {
            System.Windows.UIElement newView = wd.OutlineView;

            if (parentTestCase == null)
            {
                parentTestCase = new TestCase();
            }
            parentTestCase.Name = activity.DisplayName;

            ModelService modelService = wd.Context.Services.GetService<ModelService>();
            // Searches from the model root, so flowcharts at any depth are found, not just the one
            // passed in.
            IEnumerable<ModelItem> activities = modelService.Find(modelService.Root, typeof(Activity));


            Dictionary<ModelItem, List<string>> caseSteps = new Dictionary<ModelItem, List<string>>();
            ModelTreeManager mtm = new ModelTreeManager(wd.Context);

            foreach (ModelItem a in activities)
            {
                // A model item whose content is a FlowNode collection is treated as a flowchart.
                if (a.Content != null && a.Content.ComputedValue != null && a.Content.ComputedValue is System.Collections.ObjectModel.Collection<FlowNode>)
                {
                    List<string> stepsForFlowchart = new List<string>();
                    foreach (FlowNode node in (a.Content.ComputedValue as System.Collections.ObjectModel.Collection<FlowNode>))
                    {
                        if (node is FlowStep)
                        {
                            // A flowchart gets an entry only once it has a FlowStep, so one
                            // holding only decisions gets none. The list is stored by reference,
                            // so later additions appear in the entry.
                            if (!caseSteps.ContainsKey(a))
                            {
                                caseSteps.Add(a, stepsForFlowchart);
                            }

                            string actionDisplayName = ((FlowStep)node).Action.DisplayName;
                            stepsForFlowchart.Add(actionDisplayName);
                        }
                        else if (node is FlowDecision)
                        {
                            string conditionDisplayName = (node as FlowDecision).DisplayName;
                        }

                    }
                }

            }

        }
    }
}
