// Stand-in for Windows Workflow Foundation 4 (System.Activities): arguments, variables and the scopes that hold their values.
using System.Collections.Generic;
using System.ComponentModel;
using System.Activities.Expressions;

namespace System.Activities
{
    public enum ArgumentDirection { In, Out, InOut }

    // A scope of named and variable locations; the root scope holds a flow's arguments.
    internal class LocationEnvironment
    {
        private readonly Dictionary<object, Location> locations = new Dictionary<object, Location>();

        public LocationEnvironment(LocationEnvironment parent)
        {
            Parent = parent;
        }

        public LocationEnvironment Parent { get; private set; }

        public Location Declare(object key, Type type, object value)
        {
            var location = new Location { Type = type, Value = value };
            locations[key] = location;
            return location;
        }

        public void Alias(object key, Location location)
        {
            locations[key] = location;
        }

        public Location Find(object key)
        {
            for (LocationEnvironment scope = this; scope != null; scope = scope.Parent)
            {
                if (scope.locations.TryGetValue(key, out Location location))
                {
                    return location;
                }
            }
            throw new InvalidOperationException(string.Format("'{0}' is not declared in the scope of the running activity.", key is Variable v ? v.Name : key));
        }
    }

    internal class Location
    {
        public Type Type;
        public object Value;
    }

    [TypeConverter(typeof(ArgumentValueConverter))]
    public abstract class Argument
    {
        internal Argument() { }

        public abstract ArgumentDirection Direction { get; }

        public abstract Type ArgumentType { get; }

        public string Name { get; internal set; }

        [DefaultValue(null)]
        public ActivityWithResult Expression { get; set; }

        public object Get(ActivityContext context)
        {
            if (context.Instance.Values.TryGetValue(this, out object value))
            {
                return value;
            }
            // an out argument bound to a location reads that location, as WF aliases it
            return Direction != ArgumentDirection.In && Expression is ILocationReference reference ? reference.GetLocation(context.Instance.Environment).Value : DefaultValue;
        }

        public T Get<T>(ActivityContext context)
        {
            return (T)Get(context);
        }

        public void Set(ActivityContext context, object value)
        {
            context.Instance.Values[this] = value;
            if (Direction != ArgumentDirection.In && Expression is ILocationReference reference)
            {
                reference.GetLocation(context.Instance.Environment).Value = value;
            }
        }

        internal object DefaultValue
        {
            get { return ArgumentType.IsValueType ? Activator.CreateInstance(ArgumentType) : null; }
        }

        internal object Evaluate(LocationEnvironment environment)
        {
            if (Expression == null)
            {
                return DefaultValue;
            }
            if (Expression is ILocationReference reference)
            {
                return reference.GetLocation(environment).Value;
            }
            if (Expression.TryEvaluate(environment, out object value))
            {
                return value;
            }
            // Only a missing expression, a location reference or one that TryEvaluate accepts
            // yields a value here; anything else throws, whereas WF can run any expression
            // activity to get an argument's value.
            throw new NotSupportedException("Expression " + Expression.GetType().Name + " cannot be evaluated here.");
        }
    }

    public abstract class InArgument : Argument
    {
        public override ArgumentDirection Direction { get { return ArgumentDirection.In; } }
    }

    public abstract class OutArgument : Argument
    {
        public override ArgumentDirection Direction { get { return ArgumentDirection.Out; } }
    }

    public sealed class InArgument<T> : InArgument
    {
        public InArgument() { }

        public InArgument(T constValue)
        {
            Expression = new Literal<T>(constValue);
        }

        public InArgument(Variable variable)
        {
            Expression = new VariableValue<T>(variable);
        }

        public InArgument(Activity<T> expression)
        {
            Expression = expression;
        }

        public override Type ArgumentType { get { return typeof(T); } }

        public new T Get(ActivityContext context) { return (T)base.Get(context); }

        public void Set(ActivityContext context, T value) { base.Set(context, value); }

        public static implicit operator InArgument<T>(T constValue) { return new InArgument<T>(constValue); }

        public static implicit operator InArgument<T>(Variable variable) { return new InArgument<T>(variable); }

        public static implicit operator InArgument<T>(Activity<T> expression) { return new InArgument<T>(expression); }
    }

    public sealed class OutArgument<T> : OutArgument
    {
        public OutArgument() { }

        public OutArgument(Variable variable)
        {
            Expression = new VariableReference<T>(variable);
        }

        public OutArgument(Activity<Location<T>> expression)
        {
            Expression = expression;
        }

        public override Type ArgumentType { get { return typeof(T); } }

        public new T Get(ActivityContext context) { return (T)base.Get(context); }

        public void Set(ActivityContext context, T value) { base.Set(context, value); }

        public static implicit operator OutArgument<T>(Variable variable) { return new OutArgument<T>(variable); }
    }

    public sealed class InOutArgument<T> : Argument
    {
        public InOutArgument() { }

        public InOutArgument(Variable variable)
        {
            Expression = new VariableReference<T>(variable);
        }

        public InOutArgument(Activity<Location<T>> expression)
        {
            Expression = expression;
        }

        public override ArgumentDirection Direction { get { return ArgumentDirection.InOut; } }

        public override Type ArgumentType { get { return typeof(T); } }

        public new T Get(ActivityContext context) { return (T)base.Get(context); }

        public void Set(ActivityContext context, T value) { base.Set(context, value); }

        public static implicit operator InOutArgument<T>(Variable variable) { return new InOutArgument<T>(variable); }
    }

    // Typed handle of a location, the result type of reference expressions.
    public class Location<T>
    {
        public T Value { get; set; }
    }

    public abstract class Variable
    {
        internal Variable() { }

        public string Name { get; set; }

        public abstract Type Type { get; }

        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActivityWithResult Default { get; set; }

        internal object InitialValue(LocationEnvironment environment)
        {
            if (Default is ILocationReference reference)
            {
                return reference.GetLocation(environment).Value;
            }
            if (Default != null && Default.TryEvaluate(environment, out object value))
            {
                return value;
            }
            // A Default that is neither a location reference nor accepted by TryEvaluate gives the
            // type's default value here without running it, whereas WF runs any Default expression
            // to set the variable's first value.
            return Type.IsValueType ? Activator.CreateInstance(Type) : null;
        }

        public object Get(ActivityContext context)
        {
            return context.Instance.ChildEnvironment.Find(this).Value;
        }

        public void Set(ActivityContext context, object value)
        {
            context.Instance.ChildEnvironment.Find(this).Value = value;
        }
    }

    public sealed class Variable<T> : Variable
    {
        public Variable() { }

        public Variable(string name)
        {
            Name = name;
        }

        public Variable(string name, T defaultValue)
        {
            Name = name;
            Default = new Literal<T>(defaultValue);
        }

        public override Type Type { get { return typeof(T); } }

        public new Activity<T> Default
        {
            get { return (Activity<T>)base.Default; }
            set { base.Default = value; }
        }

        public new T Get(ActivityContext context) { return (T)base.Get(context); }

        public void Set(ActivityContext context, T value) { base.Set(context, value); }
    }
}
