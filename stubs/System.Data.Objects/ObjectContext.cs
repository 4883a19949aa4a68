// Stands in for Entity Framework 4's System.Data.Objects (System.Data.Entity.dll), whose model loading fails under Mono:
// an ObjectContext over the store connection named by an EF connection string
// ("provider=...;provider connection string=\"...\""), running store queries through ADO.NET and
// writing back on SaveChanges what changed on the entities it handed out. Entities are EntityObject classes whose
// mapped properties carry [EdmScalarProperty]; the one with EntityKeyProperty=true is the key; the table is the entity set name.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;

namespace System.Data.Objects
{
    public enum MergeOption { AppendOnly, OverwriteChanges, PreserveChanges, NoTracking }

    [Flags]
    public enum SaveOptions { None = 0, AcceptAllChangesAfterSave = 1, DetectChangesBeforeSave = 2 }

    public class ObjectContext : IDisposable
    {
        class Entry
        {
            public object Entity;
            public string EntitySetName;
            public Dictionary<PropertyInfo, object> Original;
        }

        readonly List<Entry> _entries = new List<Entry>();

        public ObjectContext(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Connection = DbProviderFactories.GetFactory((string)builder["provider"]).CreateConnection();
            Connection.ConnectionString = (string)builder["provider connection string"];
        }

        public DbConnection Connection { get; private set; }

        static PropertyInfo[] Scalars(Type type)
        {
            return type.GetProperties().Where(p => p.GetCustomAttribute<EdmScalarPropertyAttribute>() != null).ToArray();
        }

        DbCommand CreateCommand(string commandText, object[] parameters)
        {
            if (Connection.State != ConnectionState.Open)
                Connection.Open();
            var cmd = Connection.CreateCommand();
            for (int i = 0; parameters != null && i < parameters.Length; i++)
            {
                var p = parameters[i] as DbParameter;
                if (p == null)
                {
                    p = cmd.CreateParameter();
                    p.ParameterName = "p" + i;
                    p.Value = parameters[i] ?? DBNull.Value;
                    commandText = commandText.Replace("{" + i + "}", "@p" + i);
                }
                cmd.Parameters.Add(p);
            }
            cmd.CommandText = commandText;
            return cmd;
        }

        public ObjectResult<TElement> ExecuteStoreQuery<TElement>(string commandText, string entitySetName, MergeOption mergeOption, params object[] parameters)
        {
            var scalars = Scalars(typeof(TElement)).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            var result = new List<TElement>();
            using (var cmd = CreateCommand(commandText, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var entity = Activator.CreateInstance<TElement>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo prop;
                        if (scalars.TryGetValue(reader.GetName(i), out prop) && !reader.IsDBNull(i))
                            prop.SetValue(entity, Convert.ChangeType(reader.GetValue(i), Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType));
                    }
                    // Other merge options are not told apart, and a row read twice is tracked
                    // twice; EF hands back the entity it already tracks under that key.
                    if (mergeOption != MergeOption.NoTracking)
                        _entries.Add(new Entry { Entity = entity, EntitySetName = entitySetName, Original = scalars.Values.ToDictionary(p => p, p => p.GetValue(entity)) });
                    result.Add(entity);
                }
            }
            return new ObjectResult<TElement>(result);
        }

        // Writes the changed properties of every tracked entity to its row; returns the number of entities written.
        public int SaveChanges(SaveOptions options)
        {
            // Only updates are written, each on its own with no transaction; EF wraps SaveChanges
            // in one. DetectChangesBeforeSave is ignored, since changes are always detected.
            int count = 0;
            foreach (var entry in _entries)
            {
                var changed = entry.Original.Keys.Where(p => !Equals(p.GetValue(entry.Entity), entry.Original[p])).ToList();
                if (changed.Count == 0)
                    continue;
                var key = entry.Original.Keys.First(p => p.GetCustomAttribute<EdmScalarPropertyAttribute>().EntityKeyProperty);
                var values = changed.Select(p => p.GetValue(entry.Entity)).Concat(new[] { key.GetValue(entry.Entity) }).ToArray();
                string sql = "UPDATE " + entry.EntitySetName + " SET " + string.Join(",", changed.Select((p, i) => p.Name + "={" + i + "}"))
                             + " WHERE " + key.Name + "={" + changed.Count + "}";
                using (var cmd = CreateCommand(sql, values))
                    cmd.ExecuteNonQuery();
                if ((options & SaveOptions.AcceptAllChangesAfterSave) != 0)
                    foreach (var p in changed)
                        entry.Original[p] = p.GetValue(entry.Entity);
                count++;
            }
            return count;
        }

        public void Dispose()
        {
            _entries.Clear();
            Connection.Dispose();
        }
    }

    // A query result that can be enumerated once, as in EF.
    public class ObjectResult<T> : IEnumerable<T>
    {
        IEnumerable<T> _items;

        internal ObjectResult(IEnumerable<T> items) { _items = items; }

        public IEnumerator<T> GetEnumerator()
        {
            if (_items == null)
                throw new InvalidOperationException("The result of a query cannot be enumerated more than once.");
            var items = _items;
            _items = null;
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace System.Data.Objects.DataClasses
{
    public abstract class EntityObject
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EdmScalarPropertyAttribute : Attribute
    {
        public bool EntityKeyProperty { get; set; }
    }
}

namespace System.Data.Entity
{
    // The Tasks.Automation.Database TEST_* files import this namespace (EF 4.1's DbContext API); nothing in it is used.
    internal static class NamespaceMarker
    {
    }
}
