namespace Tasks.Automation.BackendManagement
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Infrastructure.Interception;
    using System.Data.SQLite;
    using System.Data.SQLite.EF6;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml;

    // Registers the SQLite provider of the flow repository (provider=System.Data.SQLite.EF6) in code; EF finds it beside Entities
    public class EntitiesConfiguration : DbConfiguration
    {
        public EntitiesConfiguration()
        {
            // One instance is registered under both invariant names and also as the command
            // interceptor.
            var services = new SQLiteCoreProviderServices();
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite.EF6", services);
            // Also registered under the plain System.Data.SQLite name, so a connection string
            // naming either provider resolves to the same services.
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", services);
            AddInterceptor(services);
        }
    }

    // System.Data.SQLite 2.0.4 (over a plain SQLite library, here the system libsqlite3) lacks the ParseConnectionString overload that
    // System.Data.SQLite.EF6 1.0.115.5 calls to build its provider manifest, and the interop SQL function
    // last_rows_affected() its inserts read back with: build that manifest here, send changes() instead, hand all else on
    internal class SQLiteCoreProviderServices : DbProviderServices, IDbCommandInterceptor
    {
        /// <summary>
        /// Resolved once per process from the EF6 factory. Every call not overridden here is passed
        /// to it.
        /// </summary>
        private static readonly DbProviderServices Inner = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return Inner.GetProviderManifestToken(connection);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return Inner.CreateCommandDefinition(providerManifest, commandTree);
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            // The manifest's own constructor is bypassed. The object is created uninitialized,
            // then the base XML manifest constructor is run on it with the reader returned by the
            // non-public static GetProviderManifest.
            Type type = Inner.GetType().Assembly.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest");
            object manifest = FormatterServices.GetUninitializedObject(type);
            typeof(DbXmlEnabledProviderManifest).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(XmlReader) }, null)
                .Invoke(manifest, new[] { type.GetMethod("GetProviderManifest", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null) });
            // The manifest token is read as connection-string pairs with case-insensitive keys; an
            // empty token yields no options.
            var options = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
            var token = new DbConnectionStringBuilder { ConnectionString = manifestToken };
            foreach (string key in token.Keys)
                options[key] = (string)token[key];
            // Applies the token's options to the manifest before it is returned.
            type.GetMethod("SetFromOptions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manifest, new object[] { options });
            return (DbProviderManifest)manifest;
        }

        /// <summary>
        /// Only reader commands are rewritten, because the inserts read their affected row count
        /// back through a reader. The other hooks do nothing.
        /// </summary>
        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            command.CommandText = command.CommandText.Replace("last_rows_affected()", "changes()");
        }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }
}
