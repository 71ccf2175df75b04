/*
 * Holds a display string for the build, kept as a registry string value named BuildVersion;
 * SettingProvider.ApplicationVersion writes it on its first read.
 */
using System;

namespace Settings
{
    /// --------------------------------------------------------------------------------------------
    /// <summary>
    ///     Contains the Build Version setting
    /// </summary>
    /// --------------------------------------------------------------------------------------------
    internal class BuildVersion : SpecificSettingBase
    {
        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override T GetValue<T>()
        {
            // Only T = string passes; other types throw NotSupportedException.
            ValidateIsString<T>();

            // The literal fallback is returned until a value has been written.
            return GetRegistryValue<T>((T)Convert.ChangeType("17.0 (500)", typeof(T)));
        }

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override void SetValue<T>(T newValue)
        {
            // A null string throws ArgumentNullException before the type check runs.
            ValidateIsString(newValue);

            SetRegistryKeyValue(newValue);
        }
    }
}
