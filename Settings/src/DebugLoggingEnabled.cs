/*
 * Keeps a boolean switch as a DWORD registry value named DebugLoggingEnabled; this class only
 * stores it and does not itself change any logging configuration.
 */
using System;

namespace Settings
{
    /// --------------------------------------------------------------------------------------------
    /// <summary>
    ///     Contains the DebugLoggingEnabled setting
    /// </summary>
    /// --------------------------------------------------------------------------------------------
    internal class DebugLoggingEnabled : SpecificSettingBase
    {
        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override T GetValue<T>()
        {
            // Any T other than bool throws NotSupportedException.
            ValidateIsBoolean<T>();

            // Defaults to false when the value is missing.
            return GetRegistryValue<T>((T)Convert.ChangeType(false, typeof(T)));
        }

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override void SetValue<T>(T newValue)
        {
            // Writes go through the bool branch of SetRegistryKeyValue, so true is stored as DWORD
            // 1 and false as 0.
            ValidateIsBoolean(newValue);

            SetRegistryKeyValue(newValue);
        }
    }
}
