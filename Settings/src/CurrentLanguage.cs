/*
 * Stores the chosen language as a registry string value named CurrentLanguage; the text is neither
 * parsed nor validated here, so callers own its format.
 */
using System;

namespace Settings
{
    /// --------------------------------------------------------------------------------------------
    /// <summary>
    ///     Contains the current language setting
    /// </summary>
    /// --------------------------------------------------------------------------------------------
    internal class CurrentLanguage : SpecificSettingBase
    {
        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override T GetValue<T>()
        {
            // A T other than string throws NotSupportedException.
            ValidateIsString<T>();

            // The empty-string fallback comes back when the value is absent or cannot be
            // converted.
            return GetRegistryValue<T>((T)Convert.ChangeType(string.Empty, typeof(T)));
        }

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override void SetValue<T>(T newValue)
        {
            // Rejects null before the string type check, then writes a REG_SZ value.
            ValidateIsString(newValue);

            SetRegistryKeyValue(newValue);
        }


    }
}
