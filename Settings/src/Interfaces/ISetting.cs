using System.Collections.Generic;

namespace Settings.Interfaces
{
    /// -----------------------------------------------------------------
    /// <summary>
    ///     The interface for the Settings class
    /// </summary>
    /// -----------------------------------------------------------------
    public interface ISetting
    {
        /// -----------------------------------------------------------------
        /// <summary>
        ///     Contains a list of the specific setings
        /// </summary> 
        /// -----------------------------------------------------------------
        IReadOnlyList<ISpecificSetting> Settings
        {
            // Entries appear in the order SettingProvider's constructor adds them, one per setting
            // class. GetSetting returns the first whose SettingName matches and throws
            // ArgumentException when none does.
            get;
        }

        /// -----------------------------------------------------------------
        /// <summary>
        ///     Gets a specific setting based on its name
        /// </summary> 
        /// -----------------------------------------------------------------
        ISpecificSetting GetSetting(string settingName);
    }
}
