// Stand-in for Windows Workflow Foundation 4: the scheduler that runs one workflow instance.
// Work items run one at a time on the calling thread (last scheduled first, as in WF); a parent closes after
// the children it scheduled; a fault goes to the parent's fault callback and, unless handled, on to the parent.
using System.Activities.Tracking;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Activities
{
    internal class WorkflowExecutor
    {
        private readonly LinkedList<Action> work = new LinkedList<Action>();
        private readonly object sync = new object();
        private int pendingAsync;
        private int lastInstanceId;

        public WorkflowExecutor(Guid instanceId, IList<object> extensions)
        {
            InstanceId = instanceId;
            Extensions = extensions;
        }

        public Guid InstanceId { get; private set; }

        public IList<object> Extensions { get; private set; }

        public Exception TerminationException { get; private set; }

        public string NextInstanceId()
        {
            return (++lastInstanceId).ToString();
        }

        // Runs the root activity to its end and returns its instance.
        public ActivityInstance Run(Activity root, LocationEnvironment environment, IDictionary<string, object> inputs)
        {
            var instance = new ActivityInstance(root, null, environment, this);
            Push(() => Start(instance, inputs), instance);
            while (true)
            {
                Action next = null;
                lock (sync)
                {
                    while (work.Count == 0 && pendingAsync > 0 && TerminationException == null)
                    {
                        Monitor.Wait(sync);
                    }
                    if (work.Count == 0 || TerminationException != null)
                    {
                        break;
                    }
                    next = work.First.Value;
                    work.RemoveFirst();
                }
                next();
            }
            return instance;
        }

        public void BeginAsync()
        {
            lock (sync) { pendingAsync++; }
        }

        public void EndAsync()
        {
            lock (sync) { pendingAsync--; }
        }

        // Queues work from any thread (async completions); a failure faults the given instance.
        public void Post(Action action, ActivityInstance instance)
        {
            Push(() =>
            {
                action();
                TryClose(instance);
            }, instance);
        }

        private void Push(Action action, ActivityInstance instance)
        {
            lock (sync)
            {
                work.AddFirst(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Fault(instance, ex);
                    }
                });
                Monitor.PulseAll(sync);
            }
        }

        public ActivityInstance Schedule(Activity activity, ActivityInstance parent, LocationEnvironment environment, CompletionCallback onCompleted, FaultCallback onFaulted)
        {
            var child = new ActivityInstance(activity, parent, environment, this) { OnCompleted = onCompleted, OnFaulted = onFaulted };
            parent.PendingChildren++;
            Push(() => Start(child, null), child);
            return child;
        }

        /// <summary>
        /// A child whose parent is no longer executing is dropped here without any tracking record.
        /// Tracking only ever reports the states Executing, Closed and Faulted: this stub never
        /// produces the Canceled state that WF's ActivityStates defines.
        /// </summary>
        private void Start(ActivityInstance instance, IDictionary<string, object> inputs)
        {
            Activity activity = instance.Activity;
            if (instance.Parent != null && instance.Parent.State != ActivityInstanceState.Executing)
            {
                return;
            }
            foreach (Argument argument in activity.Arguments)
            {
                if (inputs != null && inputs.TryGetValue(argument.Name, out object input))
                {
                    instance.Values[argument] = input;
                }
                else if (argument.Direction != ArgumentDirection.Out)
                {
                    instance.Values[argument] = argument.Evaluate(instance.Environment);
                }
            }
            List<Variable> variables = activity.DeclaredVariables.ToList();
            if (variables.Count > 0)
            {
                instance.ChildEnvironment = new LocationEnvironment(instance.Environment);
                foreach (Variable variable in variables)
                {
                    Location location = instance.ChildEnvironment.Declare(variable, variable.Type, variable.InitialValue(instance.ChildEnvironment));
                    if (!string.IsNullOrEmpty(variable.Name))
                    {
                        instance.ChildEnvironment.Alias(variable.Name, location);
                    }
                }
            }
            Track(instance, "Executing");
            activity.Run(instance);
            TryClose(instance);
        }

        private void TryClose(ActivityInstance instance)
        {
            if (instance.State != ActivityInstanceState.Executing || instance.PendingChildren > 0 || instance.PendingAsync > 0)
            {
                return;
            }
            instance.State = ActivityInstanceState.Closed;
            Track(instance, "Closed");
            ActivityInstance parent = instance.Parent;
            if (parent == null || parent.State != ActivityInstanceState.Executing)
            {
                return;
            }
            parent.PendingChildren--;
            try
            {
                instance.OnCompleted?.Invoke(new NativeActivityContext(parent), instance);
            }
            catch (Exception ex)
            {
                Fault(parent, ex);
                return;
            }
            TryClose(parent);
        }

        private void Fault(ActivityInstance instance, Exception exception)
        {
            if (instance.State != ActivityInstanceState.Executing)
            {
                return;
            }
            instance.State = ActivityInstanceState.Faulted;
            Track(instance, "Faulted");
            ActivityInstance parent = instance.Parent;
            if (parent == null)
            {
                TerminationException = exception;
                return;
            }
            if (parent.State != ActivityInstanceState.Executing)
            {
                return;
            }
            if (instance.OnFaulted != null)
            {
                var faultContext = new NativeActivityFaultContext(parent);
                try
                {
                    instance.OnFaulted(faultContext, exception, instance);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                if (faultContext.Handled)
                {
                    parent.PendingChildren--;
                    TryClose(parent);
                    return;
                }
            }
            Fault(parent, exception);
        }

        /// <summary>
        /// Participants get only ActivityStateRecords. WF also sends WorkflowInstanceRecords, such
        /// as Started and Completed, to tracking participants, and this stub never does.
        /// </summary>
        private void Track(ActivityInstance instance, string state)
        {
            var record = new ActivityStateRecord(new ActivityInfo(instance), state) { InstanceId = InstanceId };
            foreach (TrackingParticipant participant in Extensions.OfType<TrackingParticipant>())
            {
                participant.Receive(record);
            }
        }
    }
}
