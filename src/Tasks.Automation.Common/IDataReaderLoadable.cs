using System.Data;
using System.ComponentModel;

namespace Tasks.Automation.Common
{
    public interface IDataReaderLoadable
    {
        void LoadFromDataReader(IDataReader dataReader);
    }

    public interface IBuildConfigurationSettings
    {
        void SetSetting(string key, object value);
        /// <summary>
        /// Reports the value through setSetting. onFail is optional and may be left null.
        /// </summary>
        void TryGetSetting<T>(string key, System.Action<T> setSetting, System.Action onFail = null);
    }

    /// <summary>
    /// Hides these members from IntelliSense on the types that implement it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IHideObjectMethods
    {
        /// <summary>
        /// Get type
        /// </summary>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        new System.Type GetType();
    }
}
