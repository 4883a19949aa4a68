// Stands in for PetaPoco 5.x's Database (not served): attribute-driven mapping of POCOs over any ADO.NET provider
// (DbProviderFactories). One connection is opened on first use and kept for the Database's lifetime
// (PetaPoco's KeepConnectionAlive), so per-connection setup such as an SQLite ATTACH holds for every later call.
// Arguments are referred to as @0, @1, ...; a query that does not start with SELECT gets "SELECT * FROM <table>" in front.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PetaPoco
{
    public class Database : IDisposable
    {
        readonly DbProviderFactory _factory;
        readonly string _connectionString;
        DbConnection _connection;

        public Database(string connectionString, string providerName)
        {
            _connectionString = connectionString;
            _factory = DbProviderFactories.GetFactory(providerName);
        }

        /// <summary>
        /// Nothing in this stub calls these hooks; PetaPoco calls them when a transaction begins
        /// and when it ends.
        /// </summary>
        public virtual void OnBeginTransaction() { }
        public virtual void OnEndTransaction() { }

        public void Dispose()
        {
            if (_connection != null)
                _connection.Dispose();
            _connection = null;
        }

        DbCommand CreateCommand(string sql, object[] args)
        {
            if (_connection == null)
            {
                _connection = _factory.CreateConnection();
                _connection.ConnectionString = _connectionString;
                _connection.Open();
            }
            var cmd = _connection.CreateCommand();
            // Each argument is bound here as a single parameter, an array or list included.
            // PetaPoco expands a collection argument into a list of parameters and can also take
            // named arguments from an object's properties.
            cmd.CommandText = Regex.Replace(sql, @"(?<![@\w])@(\d+)", "@p$1");
            for (int i = 0; args != null && i < args.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        public int Execute(string sql, params object[] args)
        {
            using (var cmd = CreateCommand(sql, args))
                return cmd.ExecuteNonQuery();
        }

        object ExecuteScalar(string sql, params object[] args)
        {
            using (var cmd = CreateCommand(sql, args))
                return cmd.ExecuteScalar();
        }

        class PocoData
        {
            public string TableName, PrimaryKey;
            public bool AutoIncrement;
            public Dictionary<string, PropertyInfo> Columns = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            public MethodInfo OnLoaded;

            public static PocoData For(Type type)
            {
                var pd = new PocoData();
                var table = type.GetCustomAttribute<TableNameAttribute>();
                var pk = type.GetCustomAttribute<PrimaryKeyAttribute>();
                pd.TableName = table != null ? table.Value : type.Name;
                pd.PrimaryKey = pk != null ? pk.Value : "ID";
                pd.AutoIncrement = pk == null || pk.AutoIncrement;
                bool explicitColumns = type.GetCustomAttribute<ExplicitColumnsAttribute>() != null;
                foreach (var prop in type.GetProperties())
                {
                    if (!explicitColumns || prop.GetCustomAttribute<ColumnAttribute>() != null)
                        pd.Columns[prop.Name] = prop;
                }
                for (var t = type; t != null && pd.OnLoaded == null; t = t.BaseType)
                    pd.OnLoaded = t.GetMethod("OnLoaded", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return pd;
            }

            public object PrimaryKeyValue(object poco) { return Columns[PrimaryKey].GetValue(poco); }
        }

        string AutoSelect<T>(string sql)
        {
            // A query that starts with FROM still gets the whole prefix here. PetaPoco adds only
            // SELECT and a column list in that case, and it names the mapped columns where this
            // code uses *.
            return sql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase) ? sql : "SELECT * FROM " + PocoData.For(typeof(T)).TableName + " " + sql;
        }

        static object FromDb(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value is DBNull || value == null)
                return null;
            if (type == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value);
            return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Every row is read into a list before this returns; PetaPoco's Query reads rows lazily as
        /// the result is enumerated.
        /// </summary>
        public IEnumerable<T> Query<T>(string sql, params object[] args)
        {
            var pd = PocoData.For(typeof(T));
            var result = new List<T>();
            using (var cmd = CreateCommand(AutoSelect<T>(sql), args))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    T poco = Activator.CreateInstance<T>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo prop;
                        if (pd.Columns.TryGetValue(reader.GetName(i), out prop) && !reader.IsDBNull(i))
                            prop.SetValue(poco, FromDb(reader.GetValue(i), prop.PropertyType));
                    }
                    if (pd.OnLoaded != null)
                        pd.OnLoaded.Invoke(poco, null);
                    result.Add(poco);
                }
            }
            return result;
        }

        public IEnumerable<T> Query<T>(Sql sql) { return Query<T>(sql.SQL, sql.Arguments); }

        public List<T> Fetch<T>(string sql, params object[] args) { return Query<T>(sql, args).ToList(); }
        public List<T> Fetch<T>(Sql sql) { return Fetch<T>(sql.SQL, sql.Arguments); }
        /// <summary>
        /// The paging overloads here, and Page&lt;T&gt;, read the whole result and cut it in
        /// memory. PetaPoco builds a paged SQL query instead, and for Page it also runs a separate
        /// COUNT query.
        /// </summary>
        public List<T> Fetch<T>(long page, long itemsPerPage, string sql, params object[] args) { return SkipTake<T>((page - 1) * itemsPerPage, itemsPerPage, sql, args); }
        public List<T> Fetch<T>(long page, long itemsPerPage, Sql sql) { return Fetch<T>(page, itemsPerPage, sql.SQL, sql.Arguments); }
        public List<T> SkipTake<T>(long skip, long take, string sql, params object[] args) { return Query<T>(sql, args).Skip((int)skip).Take((int)take).ToList(); }
        public List<T> SkipTake<T>(long skip, long take, Sql sql) { return SkipTake<T>(skip, take, sql.SQL, sql.Arguments); }

        public Page<T> Page<T>(long page, long itemsPerPage, string sql, params object[] args)
        {
            var all = Fetch<T>(sql, args);
            return new Page<T>
            {
                CurrentPage = page,
                ItemsPerPage = itemsPerPage,
                TotalItems = all.Count,
                TotalPages = (all.Count + itemsPerPage - 1) / itemsPerPage,
                Items = all.Skip((int)((page - 1) * itemsPerPage)).Take((int)itemsPerPage).ToList()
            };
        }

        public Page<T> Page<T>(long page, long itemsPerPage, Sql sql) { return Page<T>(page, itemsPerPage, sql.SQL, sql.Arguments); }

        string WherePrimaryKey<T>() { return "WHERE " + PocoData.For(typeof(T)).PrimaryKey + "=@0"; }

        public T Single<T>(object primaryKey) { return Query<T>(WherePrimaryKey<T>(), primaryKey).Single(); }
        public T Single<T>(string sql, params object[] args) { return Query<T>(sql, args).Single(); }
        public T Single<T>(Sql sql) { return Query<T>(sql).Single(); }
        public T SingleOrDefault<T>(object primaryKey) { return Query<T>(WherePrimaryKey<T>(), primaryKey).SingleOrDefault(); }
        public T SingleOrDefault<T>(string sql, params object[] args) { return Query<T>(sql, args).SingleOrDefault(); }
        public T SingleOrDefault<T>(Sql sql) { return Query<T>(sql).SingleOrDefault(); }
        public T First<T>(string sql, params object[] args) { return Query<T>(sql, args).First(); }
        public T First<T>(Sql sql) { return Query<T>(sql).First(); }
        public T FirstOrDefault<T>(string sql, params object[] args) { return Query<T>(sql, args).FirstOrDefault(); }
        public T FirstOrDefault<T>(Sql sql) { return Query<T>(sql).FirstOrDefault(); }

        public bool Exists<T>(object primaryKey) { return Exists<T>(PocoData.For(typeof(T)).PrimaryKey + "=@0", primaryKey); }
        public bool Exists<T>(string sqlCondition, params object[] args)
        {
            return Convert.ToInt64(ExecuteScalar("SELECT COUNT(*) FROM " + PocoData.For(typeof(T)).TableName + " WHERE " + sqlCondition, args)) > 0;
        }

        // True while the primary key holds its type's default value (PetaPoco's rule); refused unless the key is auto-increment.
        public bool IsNew(object poco)
        {
            var pd = PocoData.For(poco.GetType());
            if (!pd.AutoIncrement)
                throw new InvalidOperationException("IsNew() and Save() need an auto-increment primary key; " + pd.TableName + "." + pd.PrimaryKey + " is not one.");
            var pk = pd.PrimaryKeyValue(poco);
            return pk == null || (pk.GetType().IsValueType && pk.Equals(Activator.CreateInstance(pk.GetType())));
        }

        // Every mapped column is written, the primary key included; returns the primary key value.
        public object Insert(object poco)
        {
            // PetaPoco leaves an auto-increment key out of the INSERT, sets the generated value on
            // the poco and returns that value.
            var pd = PocoData.For(poco.GetType());
            var names = pd.Columns.Keys.ToList();
            Execute("INSERT INTO " + pd.TableName + " (" + string.Join(",", names) + ") VALUES (" + string.Join(",", names.Select((n, i) => "@" + i)) + ")",
                    names.Select(n => pd.Columns[n].GetValue(poco)).ToArray());
            return pd.PrimaryKeyValue(poco);
        }

        public int Update(object poco) { return Update(poco, null); }

        public int Update(object poco, IEnumerable<string> columns)
        {
            var pd = PocoData.For(poco.GetType());
            var names = (columns ?? pd.Columns.Keys).Where(n => !string.Equals(n, pd.PrimaryKey, StringComparison.OrdinalIgnoreCase)).ToList();
            if (names.Count == 0)
                return 0;
            var args = names.Select(n => pd.Columns[n].GetValue(poco)).Concat(new[] { pd.PrimaryKeyValue(poco) }).ToArray();
            return Execute("UPDATE " + pd.TableName + " SET " + string.Join(",", names.Select((n, i) => n + "=@" + i)) + " WHERE " + pd.PrimaryKey + "=@" + names.Count, args);
        }

        public int Update<T>(string sql, params object[] args) { return Execute("UPDATE " + PocoData.For(typeof(T)).TableName + " " + sql, args); }
        public int Update<T>(Sql sql) { return Update<T>(sql.SQL, sql.Arguments); }

        public int Delete(object poco)
        {
            var pd = PocoData.For(poco.GetType());
            return Execute("DELETE FROM " + pd.TableName + " WHERE " + pd.PrimaryKey + "=@0", pd.PrimaryKeyValue(poco));
        }

        public int Delete<T>(string sql, params object[] args) { return Execute("DELETE FROM " + PocoData.For(typeof(T)).TableName + " " + sql, args); }
        public int Delete<T>(Sql sql) { return Delete<T>(sql.SQL, sql.Arguments); }
        public int Delete<T>(object primaryKey) { return Delete<T>(WherePrimaryKey<T>(), primaryKey); }
    }
}
