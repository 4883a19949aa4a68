// Stand-in for Windows Workflow Foundation 4 (System.Activities), which Mono lacks and no registry serves:
// the activity model and a small single-threaded scheduler that runs it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace System.Activities
{
    public enum ActivityInstanceState { Executing, Closed, Canceled, Faulted }

    public abstract class Activity
    {
        private List<Argument> arguments;

        protected Activity()
        {
            string name = GetType().Name;
            int tick = name.IndexOf('`');
            DisplayName = tick > 0 ? name.Substring(0, tick) : name;
        }

        public string DisplayName { get; set; }

        public string Id { get; internal set; }

        public override string ToString() { return DisplayName; }

        // Binds argument properties left null to empty arguments and collects them, as WF does when it caches metadata.
        internal List<Argument> Arguments
        {
            get
            {
                if (arguments == null)
                {
                    var found = new List<Argument>();
                    foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (!typeof(Argument).IsAssignableFrom(property.PropertyType) || property.GetIndexParameters().Length > 0)
                        {
                            continue;
                        }
                        Argument argument = (Argument)property.GetValue(this);
                        if (argument == null && property.CanWrite && !property.PropertyType.IsAbstract)
                        {
                            argument = (Argument)Activator.CreateInstance(property.PropertyType);
                            property.SetValue(this, argument);
                        }
                        if (argument != null)
                        {
                            argument.Name = property.Name;
                            found.Add(argument);
                        }
                    }
                    arguments = found;
                    CacheMetadataCore();
                }
                return arguments;
            }
        }

        internal virtual void CacheMetadataCore() { }

        internal virtual IEnumerable<Variable> DeclaredVariables { get { return Enumerable.Empty<Variable>(); } }

        internal abstract void Run(ActivityInstance instance);
    }

    public abstract class ActivityWithResult : Activity
    {
        internal abstract OutArgument ResultArgument { get; }

        internal abstract Type ResultType { get; }

        // Expressions that need no scheduling compute their value directly in the given scope.
        internal virtual bool TryEvaluate(LocationEnvironment environment, out object value)
        {
            value = null;
            return false;
        }
    }

    public abstract class Activity<TResult> : ActivityWithResult
    {
        public OutArgument<TResult> Result { get; set; }

        internal override OutArgument ResultArgument { get { return Result; } }

        internal override Type ResultType { get { return typeof(TResult); } }

        public static implicit operator Activity<TResult>(TResult constValue)
        {
            return new System.Activities.Expressions.Literal<TResult>(constValue);
        }
    }

    public delegate void CompletionCallback(NativeActivityContext context, ActivityInstance completedInstance);

    public delegate void CompletionCallback<TResult>(NativeActivityContext context, ActivityInstance completedInstance, TResult result);

    public delegate void FaultCallback(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom);

    public abstract class NativeActivity : Activity
    {
        protected abstract void Execute(NativeActivityContext context);

        protected virtual void CacheMetadata(NativeActivityMetadata metadata) { }

        internal Collection<Activity> Children { get; set; }

        internal override void CacheMetadataCore()
        {
            CacheMetadata(new NativeActivityMetadata(this));
        }

        internal override void Run(ActivityInstance instance)
        {
            Execute(new NativeActivityContext(instance));
        }
    }

    public abstract class NativeActivity<TResult> : Activity<TResult>
    {
        protected abstract void Execute(NativeActivityContext context);

        protected virtual void CacheMetadata(NativeActivityMetadata metadata) { }

        internal override void CacheMetadataCore()
        {
            CacheMetadata(new NativeActivityMetadata(this));
        }

        internal override void Run(ActivityInstance instance)
        {
            Execute(new NativeActivityContext(instance));
        }
    }

    public abstract class AsyncCodeActivity<TResult> : Activity<TResult>
    {
        protected abstract IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state);

        protected abstract TResult EndExecute(AsyncCodeActivityContext context, IAsyncResult result);

        internal override void Run(ActivityInstance instance)
        {
            var context = new AsyncCodeActivityContext(instance);
            instance.PendingAsync++;
            instance.Executor.BeginAsync();
            // BeginExecute always receives null as its state here, whereas WF passes a runtime
            // object that the returned IAsyncResult must carry as its AsyncState.
            BeginExecute(context, result => instance.Executor.Post(() =>
            {
                instance.PendingAsync--;
                instance.Executor.EndAsync();
                Result.Set(context, EndExecute(context, result));
            }, instance), null);
        }
    }

    public struct NativeActivityMetadata
    {
        private readonly Activity activity;

        internal NativeActivityMetadata(Activity activity)
        {
            this.activity = activity;
        }

        public void SetChildrenCollection(Collection<Activity> children)
        {
            // For a NativeActivity<TResult> this call does nothing here, so its children go
            // unrecorded, whereas WF registers the children collection for either kind of native
            // activity.
            if (activity is NativeActivity native)
            {
                native.Children = children;
            }
        }
    }

    public class ActivityInstance
    {
        internal ActivityInstance(Activity activity, ActivityInstance parent, LocationEnvironment environment, WorkflowExecutor executor)
        {
            Activity = activity;
            Parent = parent;
            Environment = environment;
            ChildEnvironment = environment;
            Executor = executor;
            Id = executor.NextInstanceId();
            State = ActivityInstanceState.Executing;
        }

        public Activity Activity { get; private set; }

        public string Id { get; private set; }

        public ActivityInstanceState State { get; internal set; }

        internal ActivityInstance Parent { get; private set; }

        // Scope where the activity's own arguments are evaluated and written through.
        internal LocationEnvironment Environment { get; private set; }

        // Scope handed to the children it schedules (holds the variables it declares).
        internal LocationEnvironment ChildEnvironment { get; set; }

        internal WorkflowExecutor Executor { get; private set; }

        internal Dictionary<Argument, object> Values { get; } = new Dictionary<Argument, object>();

        internal int PendingChildren;

        internal int PendingAsync;

        internal CompletionCallback OnCompleted;

        internal FaultCallback OnFaulted;
    }

    public class ActivityContext
    {
        internal ActivityContext(ActivityInstance instance)
        {
            Instance = instance;
        }

        internal ActivityInstance Instance { get; private set; }
    }

    public class CodeActivityContext : ActivityContext
    {
        internal CodeActivityContext(ActivityInstance instance) : base(instance) { }
    }

    public sealed class AsyncCodeActivityContext : CodeActivityContext
    {
        internal AsyncCodeActivityContext(ActivityInstance instance) : base(instance) { }
    }

    public class NativeActivityContext : ActivityContext
    {
        internal NativeActivityContext(ActivityInstance instance) : base(instance) { }

        public ActivityInstance ScheduleActivity(Activity activity)
        {
            return ScheduleActivity(activity, null, null);
        }

        public ActivityInstance ScheduleActivity(Activity activity, CompletionCallback onCompleted)
        {
            return ScheduleActivity(activity, onCompleted, null);
        }

        public ActivityInstance ScheduleActivity(Activity activity, FaultCallback onFaulted)
        {
            return ScheduleActivity(activity, null, onFaulted);
        }

        public ActivityInstance ScheduleActivity(Activity activity, CompletionCallback onCompleted, FaultCallback onFaulted)
        {
            return Instance.Executor.Schedule(activity, Instance, Instance.ChildEnvironment, onCompleted, onFaulted);
        }

        public ActivityInstance ScheduleActivity<TResult>(Activity<TResult> activity, CompletionCallback<TResult> onCompleted, FaultCallback onFaulted = null)
        {
            CompletionCallback callback = null;
            if (onCompleted != null)
            {
                callback = (context, completed) => onCompleted(context, completed, (TResult)completed.Values.FirstOrDefault(v => v.Key == activity.Result).Value);
            }
            return ScheduleActivity(activity, callback, onFaulted);
        }
    }

    public sealed class NativeActivityFaultContext : NativeActivityContext
    {
        internal NativeActivityFaultContext(ActivityInstance instance) : base(instance) { }

        internal bool Handled { get; private set; }

        public void HandleFault()
        {
            Handled = true;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredArgumentAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class OverloadGroupAttribute : Attribute
    {
        public OverloadGroupAttribute() { }

        public OverloadGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; set; }
    }
}
