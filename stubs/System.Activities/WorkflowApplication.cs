// Stand-in for Windows Workflow Foundation 4: hosting (WorkflowApplication, DynamicActivity, ActivityBuilder).
using System.Activities.Statements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.DurableInstancing;
using System.Threading;
using System.Windows.Markup;

namespace System.Activities
{
    public enum PersistableIdleAction { None, Unload, Persist }

    public enum BookmarkResumptionResult { Success, NotFound, NotReady }

    public class WorkflowApplicationEventArgs : EventArgs
    {
        internal WorkflowApplicationEventArgs(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; private set; }
    }

    public class WorkflowApplicationCompletedEventArgs : WorkflowApplicationEventArgs
    {
        internal WorkflowApplicationCompletedEventArgs(Guid instanceId, ActivityInstanceState state, Exception exception, IDictionary<string, object> outputs) : base(instanceId)
        {
            CompletionState = state;
            TerminationException = exception;
            Outputs = outputs;
        }

        public ActivityInstanceState CompletionState { get; private set; }

        public Exception TerminationException { get; private set; }

        public IDictionary<string, object> Outputs { get; private set; }
    }

    public class WorkflowApplicationAbortedEventArgs : WorkflowApplicationEventArgs
    {
        internal WorkflowApplicationAbortedEventArgs(Guid instanceId, Exception reason) : base(instanceId)
        {
            Reason = reason;
        }

        public Exception Reason { get; private set; }
    }

    public class WorkflowApplicationIdleEventArgs : WorkflowApplicationEventArgs
    {
        internal WorkflowApplicationIdleEventArgs(Guid instanceId) : base(instanceId) { }
    }

    public class WorkflowIdentity
    {
        public string Name { get; set; }

        public Version Version { get; set; }
    }

    public class WorkflowApplicationInstance
    {
        public Guid InstanceId { get; internal set; }

        public WorkflowIdentity DefinitionIdentity { get; internal set; }
    }

    public sealed class WorkflowInstanceExtensionManager
    {
        internal List<object> Items { get; } = new List<object>();

        public void Add(object singletonExtension)
        {
            Items.Add(singletonExtension);
        }

        /// <summary>
        /// The factory is called once, right here, and its single object serves every run; WF calls
        /// the function for each workflow instance.
        /// </summary>
        public void Add<T>(Func<T> extensionCreationFunction) where T : class
        {
            Items.Add(extensionCreationFunction());
        }
    }

    public sealed class WorkflowApplication
    {
        private readonly Activity workflowDefinition;
        private readonly IDictionary<string, object> inputs;

        public WorkflowApplication(Activity workflowDefinition) : this(workflowDefinition, (IDictionary<string, object>)null) { }

        public WorkflowApplication(Activity workflowDefinition, IDictionary<string, object> inputs)
        {
            this.workflowDefinition = workflowDefinition ?? throw new ArgumentNullException(nameof(workflowDefinition));
            this.inputs = inputs;
            Id = Guid.NewGuid();
        }

        public WorkflowApplication(Activity workflowDefinition, WorkflowIdentity definitionIdentity) : this(workflowDefinition)
        {
            DefinitionIdentity = definitionIdentity;
        }

        public Guid Id { get; private set; }

        public WorkflowIdentity DefinitionIdentity { get; private set; }

        public InstanceStore InstanceStore { get; set; }

        public WorkflowInstanceExtensionManager Extensions { get; } = new WorkflowInstanceExtensionManager();

        public Action<WorkflowApplicationCompletedEventArgs> Completed { get; set; }

        public Action<WorkflowApplicationAbortedEventArgs> Aborted { get; set; }

        /// <summary>
        /// Execute never invokes Idle or PersistableIdle, while WF raises them when the workflow
        /// goes idle.
        /// </summary>
        public Action<WorkflowApplicationIdleEventArgs> Idle { get; set; }

        public Func<WorkflowApplicationIdleEventArgs, PersistableIdleAction> PersistableIdle { get; set; }

        // Runs the workflow on a worker thread; Completed is raised there when it ends.
        public void Run()
        {
            var thread = new Thread(Execute) { IsBackground = true, Name = "Workflow " + Id };
            thread.Start();
        }

        private void Execute()
        {
            Dictionary<string, object> outputs = new Dictionary<string, object>();
            ActivityInstanceState state;
            Exception exception;
            try
            {
                var executor = new WorkflowExecutor(Id, Extensions.Items);
                var environment = new LocationEnvironment(null);
                Activity root = workflowDefinition;
                IDictionary<string, object> rootInputs = inputs;
                DynamicActivity dynamic = root as DynamicActivity;
                if (dynamic != null)
                {
                    foreach (DynamicActivityProperty property in dynamic.Properties)
                    {
                        object value;
                        if (inputs == null || !inputs.TryGetValue(property.Name, out value))
                        {
                            value = property.Value is Argument argument ? argument.Evaluate(environment) : property.Value;
                        }
                        Type type = property.Type.IsGenericType ? property.Type.GetGenericArguments()[0] : property.Type;
                        environment.Declare(property.Name, type, value ?? (type.IsValueType ? Activator.CreateInstance(type) : null));
                    }
                    root = dynamic.Implementation?.Invoke() ?? new Sequence();
                    rootInputs = null;
                }
                ActivityInstance instance = executor.Run(root, environment, rootInputs);
                exception = executor.TerminationException;
                state = exception != null ? ActivityInstanceState.Faulted : instance.State;
                if (dynamic != null)
                {
                    foreach (DynamicActivityProperty property in dynamic.Properties.Where(p => p.Type.IsGenericType && p.Type.GetGenericTypeDefinition() != typeof(InArgument<>)))
                    {
                        outputs[property.Name] = environment.Find(property.Name).Value;
                    }
                }
                else
                {
                    foreach (Argument argument in root.Arguments.Where(a => a.Direction != ArgumentDirection.In))
                    {
                        outputs[argument.Name] = instance.Values.TryGetValue(argument, out object value) ? value : argument.DefaultValue;
                    }
                }
            }
            catch (Exception ex)
            {
                Aborted?.Invoke(new WorkflowApplicationAbortedEventArgs(Id, ex));
                return;
            }
            Completed?.Invoke(new WorkflowApplicationCompletedEventArgs(Id, state, exception, outputs));
        }

        /// <summary>
        /// GetInstance and both Load overloads always throw; in WF they read the persisted instance
        /// back from the instance store.
        /// </summary>
        public static WorkflowApplicationInstance GetInstance(Guid instanceId, InstanceStore instanceStore)
        {
            throw NotLoadable(instanceId, instanceStore);
        }

        public void Load(Guid instanceId)
        {
            throw NotLoadable(instanceId, InstanceStore);
        }

        // The only instance store the flow runner sets is SQL Server's, which cannot be had here: no store is asked.
        private static Exception NotLoadable(Guid instanceId, InstanceStore store)
        {
            return store == null ? new InvalidOperationException("No instance store is configured to load instance " + instanceId + " from.")
                : (Exception)new NotSupportedException("Workflow instance " + instanceId + " cannot be loaded: SQL Server persistence cannot be had here.");
        }

        public void Load(WorkflowApplicationInstance instance)
        {
            Load(instance.InstanceId);
        }

        /// <summary>
        /// Always returns NotFound, and value is dropped; WF resumes the named bookmark with value
        /// and returns Success when the bookmark exists.
        /// </summary>
        public BookmarkResumptionResult ResumeBookmark(string bookmarkName, object value)
        {
            return BookmarkResumptionResult.NotFound;
        }
    }

    public class DynamicActivityProperty
    {
        public string Name { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }

        public Collection<Attribute> Attributes { get; } = new Collection<Attribute>();
    }

    public sealed class DynamicActivityPropertyCollection : KeyedCollection<string, DynamicActivityProperty>
    {
        protected override string GetKeyForItem(DynamicActivityProperty item)
        {
            return item.Name;
        }
    }

    // A flow loaded from XAML: its properties are the flow's arguments, its implementation the flow's body.
    public sealed class DynamicActivity : Activity
    {
        public string Name { get; set; }

        public KeyedCollection<string, DynamicActivityProperty> Properties { get; } = new DynamicActivityPropertyCollection();

        public Func<Activity> Implementation { get; set; }

        internal override void Run(ActivityInstance instance)
        {
            instance.Executor.Schedule(Implementation(), instance, instance.Environment, null, null);
        }
    }

    public sealed class ActivityBuilder
    {
        public string Name { get; set; }

        public KeyedCollection<string, DynamicActivityProperty> Properties { get; } = new DynamicActivityPropertyCollection();

        public Activity Implementation { get; set; }
    }

    public static class WorkflowInspectionServices
    {
        public static IEnumerable<Activity> GetActivities(Activity activity)
        {
            if (activity is DynamicActivity dynamic)
            {
                return new[] { dynamic.Implementation() };
            }
            var children = activity.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => p.GetValue(activity))
                .SelectMany(v => v is Activity a ? new[] { a } : v is System.Collections.IEnumerable e && !(v is string) ? e.OfType<object>().Select(o => o is FlowStep s ? s.Action : o as Activity) : Enumerable.Empty<Activity>());
            return children.Where(c => c != null && !(c is ActivityWithResult)).ToList();
        }
    }
}
