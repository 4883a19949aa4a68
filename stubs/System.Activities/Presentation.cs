// Stand-in for the WF designer (System.Activities.Presentation), which needs WPF: a WorkflowDesigner that loads and
// saves flow XAML, and a reflection-based model tree over the loaded objects. Nothing here draws anything.
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;
using System.Windows.Markup;
using System.Xaml;

namespace System.Activities.Presentation
{
    public class DesignerConfigurationService
    {
        public FrameworkName TargetFrameworkName { get; set; }

        public bool LoadingFromUntrustedSourceEnabled { get; set; }
    }

    public abstract class ContextItem { }

    public class ServiceManager
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public T GetService<T>()
        {
            return services.TryGetValue(typeof(T), out object service) ? (T)service : default(T);
        }

        public void Publish<T>(T service)
        {
            services[typeof(T)] = service;
        }
    }

    public class ContextItemManager : IEnumerable<ContextItem>
    {
        internal List<ContextItem> Items { get; } = new List<ContextItem>();

        public IEnumerator<ContextItem> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EditingContext
    {
        public ServiceManager Services { get; } = new ServiceManager();

        public ContextItemManager Items { get; } = new ContextItemManager();
    }

    public class WorkflowDesigner
    {
        public WorkflowDesigner()
        {
            Context = new EditingContext();
            Context.Services.Publish(new DesignerConfigurationService());
            Context.Services.Publish(new ModelService());
        }

        public EditingContext Context { get; private set; }

        public string Text { get; set; }

        /// <summary>
        /// Always null in this stub; the WF designer returns the element that shows its outline
        /// view.
        /// </summary>
        public System.Windows.UIElement OutlineView { get { return null; } }

        public void Load()
        {
            object root = System.Activities.XamlIntegration.ActivityXamlServices.LoadObject(new StringReader(Text));
            Context.Services.GetService<ModelService>().Root = new ModelItem(root);
            Context.Items.Items.Add(new System.Activities.Presentation.View.Selection(Context.Services.GetService<ModelService>().Root));
        }

        public void Load(string fileName)
        {
            Text = File.ReadAllText(fileName);
            Load();
        }

        // Writes the current model back into Text.
        public void Flush()
        {
            ModelItem root = Context.Services.GetService<ModelService>().Root;
            if (root != null)
            {
                var text = new StringWriter();
                XamlServices.Save(System.Activities.XamlIntegration.ActivityXamlServices.CreateBuilderWriter(new XamlXmlWriter(text, new XamlSchemaContext())), root.GetCurrentValue());
                Text = text.ToString();
            }
        }
    }
}

namespace System.Activities.Presentation.View
{
    public class Selection : ContextItem
    {
        public Selection(ModelItem primarySelection)
        {
            PrimarySelection = primarySelection;
        }

        public ModelItem PrimarySelection { get; private set; }
    }
}

namespace System.Activities.Presentation.Services
{
    public class ModelService
    {
        public ModelItem Root { get; internal set; }

        public IEnumerable<ModelItem> Find(ModelItem startingItem, Type type)
        {
            var found = new List<ModelItem>();
            Collect(startingItem, type, found, new HashSet<object>());
            return found;
        }

        private static void Collect(ModelItem item, Type type, List<ModelItem> found, HashSet<object> seen)
        {
            object value = item?.GetCurrentValue();
            if (value == null || !seen.Add(value))
            {
                return;
            }
            if (type.IsInstanceOfType(value))
            {
                found.Add(item);
            }
            foreach (ModelProperty property in item.Properties)
            {
                if (property.Collection != null)
                {
                    for (int i = 0; i < property.Collection.Count; i++)
                    {
                        Collect(property.Collection[i], type, found, seen);
                    }
                }
                else if (property.ComputedValue != null && !(property.ComputedValue is string) && !property.ComputedValue.GetType().IsPrimitive)
                {
                    Collect(property.Value, type, found, seen);
                }
            }
        }
    }
}

namespace System.Activities.Presentation.Model
{
    /// <summary>
    /// Unlike the abstract ModelItem of the WF designer, this is a thin wrapper over the loaded
    /// object itself. Each property read builds a new wrapper, and SetValue and Add write straight
    /// into the object, with no undo and no change notification.
    /// </summary>
    public class ModelItem
    {
        private readonly object value;

        public ModelItem(object value)
        {
            this.value = value;
        }

        public object GetCurrentValue() { return value; }

        public Type ItemType { get { return value.GetType(); } }

        public string Name
        {
            get { return value.GetType().GetProperty("Name")?.GetValue(value) as string; }
        }

        public ModelPropertyCollection Properties { get { return new ModelPropertyCollection(this); } }

        public ModelProperty Content
        {
            get
            {
                var attribute = value.GetType().GetCustomAttribute<ContentPropertyAttribute>();
                return attribute == null ? null : Properties[attribute.Name];
            }
        }

        public override bool Equals(object obj) { return obj is ModelItem other && ReferenceEquals(other.value, value); }

        public override int GetHashCode() { return value.GetHashCode(); }
    }

    public class ModelPropertyCollection : IEnumerable<ModelProperty>
    {
        private readonly ModelItem owner;

        internal ModelPropertyCollection(ModelItem owner)
        {
            this.owner = owner;
        }

        public ModelProperty this[string name]
        {
            get
            {
                PropertyInfo property = owner.ItemType.GetProperty(name);
                return property == null ? null : new ModelProperty(owner, property);
            }
        }

        public IEnumerator<ModelProperty> GetEnumerator()
        {
            return owner.ItemType.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => new ModelProperty(owner, p)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ModelProperty
    {
        private readonly ModelItem owner;
        private readonly PropertyInfo property;

        internal ModelProperty(ModelItem owner, PropertyInfo property)
        {
            this.owner = owner;
            this.property = property;
        }

        public string Name { get { return property.Name; } }

        public object ComputedValue { get { return property.GetValue(owner.GetCurrentValue()); } }

        public ModelItem Value { get { return ComputedValue == null ? null : new ModelItem(ComputedValue); } }

        public ModelItemCollection Collection
        {
            get { return ComputedValue is IList list && !(ComputedValue is string) ? new ModelItemCollection(list) : null; }
        }

        public ModelItem SetValue(object value)
        {
            object raw = value is ModelItem item ? item.GetCurrentValue() : value;
            property.SetValue(owner.GetCurrentValue(), raw);
            return Value;
        }
    }

    public class ModelItemCollection : IEnumerable<ModelItem>
    {
        private readonly IList list;

        internal ModelItemCollection(IList list)
        {
            this.list = list;
        }

        public int Count { get { return list.Count; } }

        public ModelItem this[int index] { get { return new ModelItem(list[index]); } }

        public ModelItem Add(object value)
        {
            object raw = value is ModelItem item ? item.GetCurrentValue() : value;
            list.Add(raw);
            return new ModelItem(raw);
        }

        public IEnumerator<ModelItem> GetEnumerator()
        {
            return list.Cast<object>().Select(o => new ModelItem(o)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ModelTreeManager
    {
        public ModelTreeManager(EditingContext context)
        {
            Context = context;
        }

        public EditingContext Context { get; private set; }
    }
}

namespace System.Activities.Core.Presentation
{
    public sealed class DesignerMetadata
    {
        /// <summary>
        /// Does nothing in this stub; in WF it registers the designer metadata of the built-in
        /// activities.
        /// </summary>
        public void Register() { }
    }
}
