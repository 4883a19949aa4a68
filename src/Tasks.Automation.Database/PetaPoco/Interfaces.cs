using System;
using System.ComponentModel;
using System.Reflection;

namespace PetaPoco
{
    public interface IBuildConfigurationSettings
    {
        void SetSetting(string key, object value);
        /// <summary>
        /// onFail is optional and defaults to null.
        /// </summary>
        void TryGetSetting<T>(string key, Action<T> setSetting, Action onFail = null);
    }

    /// <summary>
    /// Keeps GetType out of IntelliSense lists for types exposed only through this interface.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IHideObjectMethods
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        Type GetType();
    }

    public interface IMapper
    {
        TableInfo GetTableInfo(Type pocoType);
        ColumnInfo GetColumnInfo(PropertyInfo pocoProperty);
        Func<object, object> GetFromDbConverter(PropertyInfo targetProperty, Type sourceType);
        Func<object, object> GetToDbConverter(PropertyInfo sourceProperty);
    }

    public interface IPagingHelper
    {
        bool SplitSQL(string sql, out SQLParts parts);
    }
}
