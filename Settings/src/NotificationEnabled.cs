/*
 * Boolean setting kept as a DWORD registry value named NotificationEnabled; unlike the other flag
 * settings it defaults to true.
 */
using System;

namespace Settings
{
    
    /// --------------------------------------------------------------------------------------------
    /// <summary>
    ///     Contains the NotificationEnabled setting
    /// </summary>
    /// --------------------------------------------------------------------------------------------
    internal class NotificationEnabled : SpecificSettingBase
    {
        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override T GetValue<T>()
        {
            // Requests with a T other than bool throw NotSupportedException.
            ValidateIsBoolean<T>();

            // True is the fallback, so notifications count as on until a value is written.
            return GetRegistryValue<T>((T)Convert.ChangeType(true, typeof(T)));
        }

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override void SetValue<T>(T newValue)
        {
            // Null and non-bool arguments are rejected before the DWORD write.
            ValidateIsBoolean(newValue);

            SetRegistryKeyValue(newValue);
        }
    }
}
