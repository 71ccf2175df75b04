namespace Settings.Interfaces
{
    /// -----------------------------------------------------------------
    /// <summary>
    ///     Interface for specific setting
    /// </summary>
    /// -----------------------------------------------------------------
    public interface ISpecificSetting
    {
        /// -----------------------------------------------------------------
        /// <summary>
        ///     Gets the name of the specific setting
        /// </summary> 
        /// -----------------------------------------------------------------
        string SettingName { get; }

        /// -----------------------------------------------------------------
        /// <summary>
        ///     Gets a value for the specific setting
        /// </summary> 
        /// -----------------------------------------------------------------
        T GetValue<T>();

        /// -----------------------------------------------------------------
        /// <summary>
        ///     Gets a value for the specific setting with a specified detail
        ///     (eg. gets value Width for Position setting)
        /// </summary> 
        /// -----------------------------------------------------------------
        T GetValue<T>(string settingDetail);

        /// -----------------------------------------------------------------
        /// <summary>
        ///     Sets a new value for the specific setting
        /// </summary> 
        /// -----------------------------------------------------------------
        void SetValue<T>(T newValue);

        /// -----------------------------------------------------------------
        /// <summary>
        ///     Sets a new value for the specific setting with a specified 
        ///     detail (eg. sets value Width for Position setting)
        /// </summary> 
        /// -----------------------------------------------------------------
        void SetValue<T>(T newValue, string settingDetail);

        /// -----------------------------------------------------------------
        /// <summary>
        ///     Deletes the setting value
        /// </summary> 
        /// -----------------------------------------------------------------
        void DeleteValue();

        /// -----------------------------------------------------------------
        /// <summary>
        ///     Deletes the value with a specified detail
        ///     (eg. Delete Width for Position setting)
        /// </summary> 
        /// -----------------------------------------------------------------
        void DeleteValue(string settingDetail);
    }
}
