// Stand-in for Windows Workflow Foundation 4: the statements that flows are built of (Sequence, Flowchart, TryCatch).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;

namespace System.Activities.Statements
{
    [ContentProperty("Activities")]
    public sealed class Sequence : NativeActivity
    {
        public Collection<Activity> Activities { get; } = new Collection<Activity>();

        public Collection<Variable> Variables { get; } = new Collection<Variable>();

        internal override IEnumerable<Variable> DeclaredVariables { get { return Variables; } }

        protected override void Execute(NativeActivityContext context)
        {
            ScheduleFrom(context, 0);
        }

        private void ScheduleFrom(NativeActivityContext context, int index)
        {
            if (index < Activities.Count)
            {
                context.ScheduleActivity(Activities[index], (ctx, completed) => ScheduleFrom(ctx, index + 1));
            }
        }
    }

    public abstract class FlowNode
    {
        internal abstract void Execute(NativeActivityContext context, Action<NativeActivityContext, FlowNode> next);
    }

    [ContentProperty("Action")]
    public sealed class FlowStep : FlowNode
    {
        public Activity Action { get; set; }

        public FlowNode Next { get; set; }

        internal override void Execute(NativeActivityContext context, Action<NativeActivityContext, FlowNode> next)
        {
            if (Action == null)
            {
                next(context, Next);
                return;
            }
            context.ScheduleActivity(Action, (ctx, completed) => next(ctx, Next));
        }
    }

    public sealed class FlowDecision : FlowNode
    {
        public FlowDecision() { }

        public FlowDecision(Activity<bool> condition)
        {
            Condition = condition;
        }

        public Activity<bool> Condition { get; set; }

        public string DisplayName { get; set; } = "Decision";

        public FlowNode True { get; set; }

        public FlowNode False { get; set; }

        internal override void Execute(NativeActivityContext context, Action<NativeActivityContext, FlowNode> next)
        {
            if (Condition.TryEvaluate(context.Instance.ChildEnvironment, out object value))
            {
                next(context, (bool)value ? True : False);
                return;
            }
            context.ScheduleActivity(Condition, (ctx, completed, result) => next(ctx, result ? True : False));
        }
    }

    [ContentProperty("Nodes")]
    public sealed class Flowchart : NativeActivity
    {
        public FlowNode StartNode { get; set; }

        public Collection<FlowNode> Nodes { get; } = new Collection<FlowNode>();

        public Collection<Variable> Variables { get; } = new Collection<Variable>();

        internal override IEnumerable<Variable> DeclaredVariables { get { return Variables; } }

        protected override void Execute(NativeActivityContext context)
        {
            Run(context, StartNode ?? Nodes.FirstOrDefault());
        }

        private static void Run(NativeActivityContext context, FlowNode node)
        {
            node?.Execute(context, Run);
        }
    }

    /// <summary>
    /// WF's ActivityAction&lt;T&gt; also has an Argument through which the handler reads the caught
    /// exception. Here there is only Handler, so a Catch handler never receives the exception.
    /// </summary>
    public sealed class ActivityAction<T>
    {
        public Activity Handler { get; set; }
    }

    public abstract class Catch
    {
        internal abstract Type ExceptionType { get; }

        internal abstract Activity Handler { get; }
    }

    public sealed class Catch<TException> : Catch where TException : Exception
    {
        public ActivityAction<TException> Action { get; set; }

        internal override Type ExceptionType { get { return typeof(TException); } }

        internal override Activity Handler { get { return Action?.Handler; } }
    }

    public sealed class TryCatch : NativeActivity
    {
        public Activity Try { get; set; }

        public Collection<Catch> Catches { get; } = new Collection<Catch>();

        public Activity Finally { get; set; }

        public Collection<Variable> Variables { get; } = new Collection<Variable>();

        internal override IEnumerable<Variable> DeclaredVariables { get { return Variables; } }

        protected override void Execute(NativeActivityContext context)
        {
            if (Try == null)
            {
                RunFinally(context, null);
                return;
            }
            context.ScheduleActivity(Try, RunFinally, (faultContext, exception, from) =>
            {
                Catch handler = Catches.FirstOrDefault(c => c.ExceptionType.IsInstanceOfType(exception));
                if (handler != null)
                {
                    faultContext.HandleFault();
                    if (handler.Handler != null)
                    {
                        faultContext.ScheduleActivity(handler.Handler, RunFinally);
                        return;
                    }
                    RunFinally(faultContext, from);
                }
            });
        }

        private void RunFinally(NativeActivityContext context, ActivityInstance completed)
        {
            if (Finally != null)
            {
                context.ScheduleActivity(Finally);
            }
        }
    }
}
