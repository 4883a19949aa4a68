// Stand-in for Windows Workflow Foundation 4: tracking. Each TrackingParticipant extension of a run receives an
// ActivityStateRecord when an activity starts ("Executing"), closes or faults.
using System.Collections.ObjectModel;

namespace System.Activities.Tracking
{
    public abstract class TrackingRecord
    {
        public Guid InstanceId { get; internal set; }
    }

    public sealed class ActivityInfo
    {
        internal ActivityInfo(ActivityInstance instance)
        {
            Name = instance.Activity.DisplayName;
            Id = instance.Activity.Id;
            InstanceId = instance.Id;
        }

        public string Name { get; private set; }

        public string Id { get; private set; }

        public string InstanceId { get; private set; }

        public override string ToString() { return Name; }
    }

    public sealed class ActivityStateRecord : TrackingRecord
    {
        internal ActivityStateRecord(ActivityInfo activity, string state)
        {
            Activity = activity;
            State = state;
        }

        public ActivityInfo Activity { get; private set; }

        public string State { get; private set; }
    }

    public abstract class TrackingQuery { }

    public sealed class CustomTrackingQuery : TrackingQuery
    {
        public string Name { get; set; }

        public string ActivityName { get; set; }
    }

    public sealed class WorkflowInstanceQuery : TrackingQuery
    {
        public Collection<string> States { get; } = new Collection<string>();
    }

    public sealed class ActivityStateQuery : TrackingQuery
    {
        public string ActivityName { get; set; }

        public Collection<string> States { get; } = new Collection<string>();

        public Collection<string> Variables { get; } = new Collection<string>();
    }

    public class TrackingProfile
    {
        public string Name { get; set; }

        public Collection<TrackingQuery> Queries { get; } = new Collection<TrackingQuery>();
    }

    public abstract class TrackingParticipant
    {
        public virtual TrackingProfile TrackingProfile { get; set; }

        protected internal abstract void Track(TrackingRecord record, TimeSpan timeout);

        /// <summary>
        /// Every record is passed to Track whatever TrackingProfile holds; WF delivers only the
        /// records that match a query of the participant's profile.
        /// </summary>
        internal void Receive(TrackingRecord record)
        {
            Track(record, TimeSpan.FromSeconds(30));
        }
    }
}
